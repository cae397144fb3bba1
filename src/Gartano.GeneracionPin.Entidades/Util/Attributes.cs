/*
 * Attribute holding one string that only the constructor or subclasses can set, read back through
 * reflection on the decorated member.
 */
using System;
namespace Gartano.GeneracionPin.Entidades.Util
{
    public class StringValueAttribute : Attribute
    {
        public string StringValue { get; protected set; }

        public StringValueAttribute(string value)
        {
            this.StringValue = value;
        }
    }
}
