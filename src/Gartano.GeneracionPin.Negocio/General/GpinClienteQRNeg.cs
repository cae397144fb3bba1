using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using Spire.Barcode;
using System;
using System.Drawing;

namespace Gartano.GeneracionPin.Negocio.General
{
    /// <summary>
    /// Builds QR images for PIN validation and reads the QR configuration kept per
    /// system-operation. GenerarQR works only from its parameters, not from the configuration
    /// stored by ObtenerConfiguracionQR.
    /// </summary>
    public class GpinClienteQRNeg
    {
        GpinConfiguracionDALC _objGpinConfiguracionDALC;
        GpinConfiguracionQR _objGpinConfiguracionQR = new GpinConfiguracionQR();
        GpinConfiguracionQRNeg _objGpinConfiguracionQRNeg = new GpinConfiguracionQRNeg();

        public GpinClienteQRNeg()
        {
            _objGpinConfiguracionDALC = new GpinConfiguracionDALC();
        }

        /// <summary>
        /// Esta Funcionalidad construye la imagen del codigo QR en base a la información enviada
        /// por medio de los parametros objGpinConfiguracionQR y strRqValidarPin
        /// </summary>
        /// <param name="objGpinConfiguracionQR">Objeto GpinConfiguracionQR que contiene las propiedades para construir la imagen QR.</param>
        /// <param name="strRqValidarPin">String con d cliente id, imei y pin separado por comas.</param>
        /// <returns></returns>
        public string GenerarQR(GpinConfiguracionQR objGpinConfiguracionQR, string strRqValidarPin)
        {
            BarcodeSettings.ApplyKey("SPIRE_BARCODE_LICENSE_KEY");
            // Visual settings come from the configuration object first, and the payload is set
            // afterwards on the returned settings.
            BarcodeSettings settings = AplicarConfigQr(objGpinConfiguracionQR);

            settings.Data = strRqValidarPin;

            if (strRqValidarPin != null && strRqValidarPin.Length > 0)
            {
                settings.Data = strRqValidarPin;
            }

            BarCodeGenerator generator = new BarCodeGenerator(settings);

            // The byte conversion has to happen inside the using block, because the image is
            // disposed when the block ends.
            using (Image imagen = generator.GenerateImage())
            {
                ImageConverter converter = new ImageConverter();
                // ImageConverter yields the encoded bytes of the image, which are returned as
                // Base64 text so the image can travel as a string.
                return Convert.ToBase64String((byte[])converter.ConvertTo(imagen, typeof(byte[])));
            }
        }

        /// <summary>
        /// Esta Funcionalidad aplica las configuraciones generales de creación
        /// de la imagen QR en el objeto BarcodeSettings.
        /// </summary>
        /// <param name="objGpinConfiguracionQR"></param>
        /// <returns>Objeto tipo BarcodeSettings con las propiedades de inicialización de la imagen</returns>
        public Spire.Barcode.BarcodeSettings AplicarConfigQr(GpinConfiguracionQR objGpinConfiguracionQR)
        {
            var objSettings = new Spire.Barcode.BarcodeSettings();
            objSettings.Type = BarCodeType.QRCode;
            objSettings.Unit = GraphicsUnit.Pixel;
            objSettings.ShowText = false;
            objSettings.ResolutionType = Spire.Barcode.ResolutionType.UseDpi;
            
            short intVAncho;
            short intVMargenDer;
            short intVMargenIzq;
            short intVMargenSup;
            short intVMargenInf;

            // Color.FromName does not throw on an unknown name; it yields a color whose ARGB
            // components are all zero.
            if (objGpinConfiguracionQR.VColorFondo != null)
            {
                objSettings.BackColor = Color.FromName(objGpinConfiguracionQR.VColorFondo);
            }

            if (objGpinConfiguracionQR.VColorLetra != null)
            {
                objSettings.ForeColor = Color.FromName(objGpinConfiguracionQR.VColorLetra);
            }

            // Text that is non-numeric or outside -32768..32767 leaves X at the library default
            // instead of throwing.
            if (objGpinConfiguracionQR.VAncho != null && objGpinConfiguracionQR.VAncho.Length > 0 && Int16.TryParse(objGpinConfiguracionQR.VAncho, out intVAncho))
            {
                objSettings.X = intVAncho;
            }

            intVMargenDer = 1;
            if (objGpinConfiguracionQR.VMargenDer != null && objGpinConfiguracionQR.VMargenDer.Length > 0 && Int16.TryParse(objGpinConfiguracionQR.VMargenDer, out intVMargenDer))
            {
                objSettings.RightMargin = intVMargenDer;
            }

            intVMargenIzq = 1;
            if (objGpinConfiguracionQR.VMargenIzq != null && objGpinConfiguracionQR.VMargenIzq.Length > 0 && Int16.TryParse(objGpinConfiguracionQR.VMargenIzq, out intVMargenIzq))
            {
                objSettings.LeftMargin = intVMargenIzq;
            }

            intVMargenSup = 1;
            if (objGpinConfiguracionQR.VMargenSup != null && objGpinConfiguracionQR.VMargenSup.Length > 0 && Int16.TryParse(objGpinConfiguracionQR.VMargenSup, out intVMargenSup))
            {
                objSettings.TopMargin = intVMargenSup;
            }

            intVMargenInf = 1;
            if (objGpinConfiguracionQR.VMargenInf != null && objGpinConfiguracionQR.VMargenInf.Length > 0 && Int16.TryParse(objGpinConfiguracionQR.VMargenInf, out intVMargenInf))
            {
                objSettings.BottomMargin = intVMargenInf;
            }

            if (objGpinConfiguracionQR.VNivelComplejidad != null)
            {
                // Unlike the size fields, this value is parsed strictly. Non-numeric text throws
                // FormatException, and a number matching none of the four levels leaves the
                // library's default error-correction level.
                switch (Int32.Parse(objGpinConfiguracionQR.VNivelComplejidad))
                {
                    case (int)EnumeradoresNivelComplejidadQR.BajoNivel:
                        objSettings.QRCodeECL = QRCodeECL.L;
                        break;

                    case (int)EnumeradoresNivelComplejidadQR.Medio:
                        objSettings.QRCodeECL = QRCodeECL.M;
                        break;

                    case (int)EnumeradoresNivelComplejidadQR.Cuartil:
                        objSettings.QRCodeECL = QRCodeECL.Q;
                        break;

                    case (int)EnumeradoresNivelComplejidadQR.AltoNivel:
                        objSettings.QRCodeECL = QRCodeECL.H;
                        break;

                    default:
                        break;

                }
            }

            return objSettings;
        }

        /// <summary>
        /// Esta funcionalidad obtiene las propiedades de configuración QR para el sistema operación determinado
        /// </summary>
        /// <param name="intSistemaOperacionId">Int con el Id del sistemaOperacion del cual se va la configuración</param>
        /// <returns></returns>
        public GpinConfiguracionQR ObtenerConfiguracionQR(int intSistemaOperacionId)
        {
            // The result is also kept in the instance field, so each call replaces what a previous
            // call stored.
            _objGpinConfiguracionQR = _objGpinConfiguracionQRNeg.GPIN_ConfiguracionQR_Consultar(intSistemaOperacionId);
            return _objGpinConfiguracionQR;
        }

        /// <summary>
        /// Esta Funcionalidad retorna la inforamción referente al codigo QR con el cual se esta realizando
        /// la validación del pin en el cliente.
        /// </summary>
        /// <param name="strClienteId">String con el Id del cliente que necesita la información</param>
        /// <param name="strPin">String con el pin validado por el cliente</param>
        /// <returns></returns>
        public string Gpin_ClienteQR_Consultar(string strClienteId, string strPin)
        {
            GpinClienteQRDALC objGpinClienteQRDALC = new GpinClienteQRDALC();
            return objGpinClienteQRDALC.GpinClienteQRConsultarDALC(strClienteId, strPin);
        }
    }
}
