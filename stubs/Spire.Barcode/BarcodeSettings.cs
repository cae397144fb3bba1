// Sustituto de Spire.Barcode (biblioteca comercial de e-iceblue que ningún registro sirve aquí).
// Solo lo que llama GpinClienteQRNeg: la configuración del código y el generador de la imagen QR,
// que codifica el dato con el paquete QRCoder y lo dibuja con System.Drawing.
using System.Drawing;

namespace Spire.Barcode
{
    public enum BarCodeType { QRCode }

    public enum ResolutionType { UseDpi }

    public enum QRCodeECL { L, M, Q, H }

    public class BarcodeSettings
    {
        public BarcodeSettings()
        {
            Type = BarCodeType.QRCode;
            Unit = GraphicsUnit.Pixel;
            ResolutionType = ResolutionType.UseDpi;
            QRCodeECL = QRCodeECL.M;
            ForeColor = Color.Black;
            BackColor = Color.White;
            X = 3;
        }

        // Solo recibe la llave: este proyecto no tiene una verificación de licencia propia aquí.
        public static void ApplyKey(string key) { }

        public BarCodeType Type { get; set; }
        public GraphicsUnit Unit { get; set; }
        public bool ShowText { get; set; }
        public ResolutionType ResolutionType { get; set; }
        public string Data { get; set; }
        public QRCodeECL QRCodeECL { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        // Pixeles por módulo del QR
        public float X { get; set; }
        // Márgenes en pixeles
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
    }
}
