// Sustituto de Spire.Barcode: genera la imagen del QR de BarcodeSettings.Data con QRCoder.
using System;
using System.Drawing;
using QRCoder;

namespace Spire.Barcode
{
    public class BarCodeGenerator
    {
        private readonly BarcodeSettings _settings;

        public BarCodeGenerator(BarcodeSettings settings)
        {
            _settings = settings;
        }

        public Image GenerateImage()
        {
            // Always encodes a QR code, whatever barcode type the settings name, unlike
            // Spire.Barcode, which draws the symbology set in its settings; a null Data encodes as
            // empty text.
            QRCodeData datos = new QRCodeGenerator().CreateQrCode(_settings.Data ?? "", (QRCodeGenerator.ECCLevel)_settings.QRCodeECL);
            int modulos = datos.ModuleMatrix.Count;
            int x = Math.Max(1, (int)_settings.X);
            int izq = (int)_settings.LeftMargin, sup = (int)_settings.TopMargin;

            Bitmap imagen = new Bitmap(izq + modulos * x + (int)_settings.RightMargin, sup + modulos * x + (int)_settings.BottomMargin);
            using (Graphics g = Graphics.FromImage(imagen))
            using (Brush oscuro = new SolidBrush(_settings.ForeColor))
            {
                g.Clear(_settings.BackColor);
                for (int fila = 0; fila < modulos; fila++)
                    for (int col = 0; col < modulos; col++)
                        if (datos.ModuleMatrix[fila][col])
                            g.FillRectangle(oscuro, izq + col * x, sup + fila * x, x, x);
            }
            return imagen;
        }
    }
}
