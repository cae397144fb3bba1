using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.Data;
using Newtonsoft.Json;
using System;

namespace Gartano.GeneracionPin.Negocio.General
{
    /// <summary>
    /// Writes trace rows through GpinTraceabilityDALC, filtered by the level given at construction.
    /// The three overloads differ only in which trace ids they pass: the shorter ones send null for
    /// the parent id, or for both ids.
    /// </summary>
    public class GpinTraceabilityNeg
    {
        private GpinTraceabilityDALC _objGpinTraceability;
        /// <summary>
        /// The initial 1 never survives, because the constructor always overwrites it.
        /// </summary>
        private int _intLevelTraceConfig = 1;

        public GpinTraceabilityNeg(string strLevelTraceConfig)
        {
            _objGpinTraceability = new GpinTraceabilityDALC();
            // Convert.ToInt32 turns a null setting into 0 and throws FormatException for
            // non-numeric text. A bad LEVELLOG therefore fails as soon as the owning service is
            // constructed.
            _intLevelTraceConfig = Convert.ToInt32(strLevelTraceConfig);
        }

        /// <summary>
        /// Método que inserta un registro en una tabla de trazabilidad con el identificador del proceso padre
        /// </summary>
        /// <param name="strGuidTraceParent">GUID del proceso padre</param>
        /// <param name="strGuidTrace">GUID del proceso</param>
        /// <param name="intLevel">Nivel del proceso</param>
        /// <param name="strMethod">Método a registrar</param>
        /// <param name="strTypeProcess">Tipo de proceso</param>
        /// <param name="strCode">Código para identificar la información registrada</param>
        /// <param name="objDataObject">Datos del objeto</param>
        public void InsertTraceabilityNg(string strGuidTraceParent, string strGuidTrace, int intLevel, string strMethod, string strTypeProcess, string strCode, object objDataObject)
        {
            try
            {
                // A row is written only when the call's level is at or below the configured one.
                // Raising the setting records more levels; 0 records only levels of 0 or less.
                if (intLevel <= _intLevelTraceConfig)
                {
                    Traceability objTraceability = new Traceability();
                    objTraceability.IdParentProcessTrace = strGuidTraceParent;
                    objTraceability.IdProcessTrace = strGuidTrace;
                    objTraceability.methodInvoked = strMethod;
                    // Local server time, not UTC.
                    objTraceability.dateProcess = System.DateTime.Now;
                    objTraceability.typeProcess = strTypeProcess;
                    objTraceability.code = strCode;
                    // The payload is serialized here, so a value that is already a JSON string is
                    // stored as a quoted JSON string. A null payload becomes the text null.
                    objTraceability.dataObject = JsonConvert.SerializeObject(objDataObject);

                    _objGpinTraceability.InsertTraceability(objTraceability);
                }

            }
            catch (Exception)
            {
                // Rethrows with the original stack; the insert is not retried.
                throw;
            }
        }

        /// <summary>
        /// Método que sobrecarga InsertTraceabilityNg para authentication
        /// </summary>
        /// <param name="strGuidTrace">GUID al cual se le va a aplicar la traza</param>
        /// <param name="intLevel">Nivel con el que se encuentra parametrizada la traza de los métodos</param>
        /// <param name="strMethod">Nombre del método que está realizando la traza</param>
        /// <param name="strTypeProcess">Tipo de proceso que se está realizando por autenticación</param>
        /// <param name="StrCode">Código asociado a la traza</param>
        /// <param name="objDataObject">Dato del objeto</param>
        public void InsertTraceabilityNg (string strGuidTrace, int intLevel, string strMethod, string strTypeProcess, string StrCode, object objDataObject)
        {
            try
            {
                InsertTraceabilityNg(null, strGuidTrace, intLevel, strMethod, strTypeProcess, StrCode, objDataObject);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Método que sobrecarga InsertTraceabilityNg para authentication1
        /// </summary>
        /// <param name="intLevel">Nivel con el que se encuentra parametrizada la traza de los métodos</param>
        /// <param name="strMethod">Nombre del método que está realizando la traza</param>
        /// <param name="strTypeProcess">Tipo de proceso que se está realizando por autenticación</param>
        /// <param name="strCode">Código asociado a la traza</param>
        /// <param name="objDataObject">Dato del objeto</param>
        public void InsertTraceabilityNg (int intLevel, string strMethod, string strTypeProcess, string strCode, object objDataObject)
        {
            try
            {
                InsertTraceabilityNg(null, null, intLevel, strMethod, strTypeProcess, strCode, objDataObject);
            }
            catch
            {
                throw;
            }
        }
    }
}
