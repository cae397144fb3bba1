using System;
using System.IO;
using System.Threading;

namespace Gartano.GeneracionPin.Negocio.General
{
    public static class Bitacora
    {
        /// <summary>
        /// An unnamed Mutex serializes writers only within this process. ReleaseMutex must run on
        /// the thread that called WaitOne, which holds here because both happen in Escribir.
        /// </summary>
        private static Mutex _mtxMutex = new Mutex();
        private static string _strRutaBitacora = string.Empty;
        private static bool _blnEscribirLog = true;
        private static int _intTamanoMaxBitacora;
        /// <summary>
        /// Holds the total length in characters of the lines written, not counting the newline.
        /// </summary>
        private static int _intConteoBytesEscritos = 0;

        /// <summary>
        /// Si se desea escribir la bitácora.
        /// </summary>
        public static bool EscribirLog
        {
            get { return _blnEscribirLog; }
            set { _blnEscribirLog = value; }
        }

        public static int TamanoMaxBitacora
        {
            set { _intTamanoMaxBitacora = value; }
        }

        //Crea el directorio en donde se grabará el histórico.
        private static void CrearRutaBitacora()
        {
            int intPosDiagonal = _strRutaBitacora.LastIndexOf("\\");
            string strRuta = _strRutaBitacora.Substring(0, intPosDiagonal);

            if (!Directory.Exists(strRuta))
                Directory.CreateDirectory(strRuta);
        }

        //Crea el directorio en donde se grabará el histórico.
        private static void CrearRuta(string strLogFileNombre)
        {
            // The name must contain a directory separator. Without one LastIndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            int intPosDiagonal = strLogFileNombre.LastIndexOf(Path.DirectorySeparatorChar);
            string strRuta = strLogFileNombre.Substring(0, intPosDiagonal);

            if (!Directory.Exists(strRuta))
                Directory.CreateDirectory(strRuta);
        }

        /// <summary>
        /// Escribe en la bitácora los mensajes al igual que la hora/fecha.
        /// </summary>
        /// <param name="strLogFileNombre">Nombre del file donde se grabara el Log.</param>
        /// <param name="strMensaje">Mensaje a escribir</param>
        public static void Escribir(string strLogFileNombre, string strMensaje)
        {
            // A null file name throws NullReferenceException here. An empty name, or EscribirLog
            // set to false, skips writing without taking the mutex.
            if (_blnEscribirLog && !strLogFileNombre.Equals(string.Empty))
            {
                // The wait sits outside the try, so finally releases only a mutex that was
                // actually acquired.
                _mtxMutex.WaitOne();
                try
                {
                    CrearRuta(strLogFileNombre);

                    string strValor = GenerarBitacora(strMensaje);

                    _intConteoBytesEscritos += strValor.Length;
                    StreamWriter sw = File.AppendText(strLogFileNombre);
                    sw.WriteLine(strValor);
                    sw.Flush();
                    sw.Close();
                }
                finally
                {
                    _mtxMutex.ReleaseMutex();
                }
            }
        }

        public static string GenerarBitacora(string strMensaje)
        {
            // "hh" is a 12-hour clock paired with "tt", so 14:05:09.123 prints as 02:05:09.123
            // plus the culture's PM designator. "/" and ":" are the current culture's separators.
            return string.Format("{0} {1}", DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss.fff tt"), strMensaje);
        }
    }
}
