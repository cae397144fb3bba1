/*
 * Tests the business rules that need no database, calling GpinClienteNeg, GpinClienteQRNeg and
 * Bitacora directly. They cover the SQL fragments built from a property list, the phone and email
 * format checks, the QR image round trip, and whether the log can still be written after a failed
 * write. LectorQR decodes a PNG back to its text, both here and in the service tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Gartano.GeneracionPin.Entidades.General;
using Gartano.GeneracionPin.Negocio.General;
using Xunit;

namespace Gartano.GeneracionPin.Tests
{
    /// <summary>
    /// Reglas de negocio que no necesitan base de datos.
    /// </summary>
    public class ReglasNegocioTests
    {
        [Fact]
        public void ArmarSentenciaPropiedades_UneCadaPropiedadYEscapaComillas()
        {
            // Join aliases are numbered by position in the list, not by IdPropiedad, so the
            // property with Id 7 becomes P2.
            var sentencia = new GpinClienteNeg().ArmarSentenciaPropiedades(new List<Propiedad>
            {
                new Propiedad { IdPropiedad = 1, Valor = "PERFIL" },
                new Propiedad { IdPropiedad = 7, Valor = "O'Brien" }
            });

            Assert.Equal(" INNER JOIN GPIN_CLIENTE_PIN_PROPIEDADES P1 ON P1.ICLIENTEPINID = C.ICLIENTEPINID "
                       + " INNER JOIN GPIN_CLIENTE_PIN_PROPIEDADES P2 ON P2.ICLIENTEPINID = C.ICLIENTEPINID ", sentencia.Inner);
            // The single quote in O'Brien comes out doubled as O''Brien. WhereSelect joins the
            // conditions with AND, one alias per property, while WhereUpdate joins them with OR
            // against the PP and P aliases.
            Assert.Equal(" AND (P1.IIDPROPIEDADES = 1 AND P1.VCHVALOR='PERFIL')  AND (P2.IIDPROPIEDADES = 7 AND P2.VCHVALOR='O''Brien') ", sentencia.WhereSelect);
            Assert.Equal(" AND ( (PP.IIDPROPIEDADES = 1 AND P.VCHVALOR='PERFIL')  OR  (PP.IIDPROPIEDADES = 7 AND P.VCHVALOR='O''Brien') )", sentencia.WhereUpdate);
        }

        /// <summary>
        /// Only exactly ten digits pass. Nine digits, letters or a leading plus sign all fail.
        /// </summary>
        [Theory]
        [InlineData("3001234567", true)]
        [InlineData("300123456", false)]
        [InlineData("30012345AB", false)]
        [InlineData("+300123456", false)]
        public void ValidarFormatoNumeroCelular_DiezDigitos(string strNumero, bool blnEsperado)
        {
            Assert.Equal(blnEsperado, new GpinClienteNeg().ValidarFormatoNumeroCelular(strNumero));
        }

        /// <summary>
        /// An address with no dot after the at sign is rejected.
        /// </summary>
        [Theory]
        [InlineData("cliente.pin@gartano.com", true)]
        [InlineData("cliente@gartano", false)]
        public void ValidarFormatoCorreoElectronico(string strCorreo, bool blnEsperado)
        {
            Assert.Equal(blnEsperado, new GpinClienteNeg().ValidarFormatoCorreoElectronico(strCorreo));
        }

        [Fact]
        public void GenerarQR_DaUnPngQueSeLeeDeVueltaConLaConfiguracion()
        {
            // Every configuration value arrives as text. VNivelComplejidad "4" must map to
            // QRCodeECL.H, the fourth of L, M, Q, H, and the margins "8" and "12" must become 8f
            // and 12f.
            var configuracion = new GpinConfiguracionQR
            {
                VColorFondo = "White", VColorLetra = "Black", VAncho = "4",
                VMargenIzq = "8", VMargenDer = "12", VMargenSup = "8", VMargenInf = "8", VNivelComplejidad = "4"
            };
            var negocio = new GpinClienteQRNeg();
            var settings = negocio.AplicarConfigQr(configuracion);
            Assert.Equal(Spire.Barcode.QRCodeECL.H, settings.QRCodeECL);
            Assert.Equal(new[] { 8f, 12f }, new[] { settings.LeftMargin, settings.RightMargin });

            // GenerarQR returns the PNG as a Base64 string.
            byte[] bytPng = System.Convert.FromBase64String(negocio.GenerarQR(configuracion, "eyJJZFNpc3RlbWEiOjF9"));

            // These are the first four bytes of the PNG file signature.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new[] { bytPng[0], bytPng[1], bytPng[2], bytPng[3] });
            // Decoding with ZXing must give back exactly the string that was encoded.
            Assert.Equal("eyJJZFNpc3RlbWEiOjF9", LectorQR.Leer(bytPng));
        }

        [Fact]
        public void Bitacora_UnErrorAlEscribirNoDejaTomadaLaBitacora()
        {
            // The temporary file is used as if it were a folder, so the combined path cannot be
            // written and the write fails with an IOException.
            string strArchivo = Path.GetTempFileName();
            Assert.ThrowsAny<IOException>(() => Bitacora.Escribir(Path.Combine(strArchivo, "LogGenerarPin.log"), "no se escribe"));

            // The second write runs on a pool thread, so a lock still held by the test thread
            // would block it. If the write does not finish within 5000 ms, the failed write left
            // the log held.
            var escritura = Task.Run(() => Bitacora.Escribir(strArchivo, "se escribe"));
            Assert.True(escritura.Wait(5000));
        }
    }

    /// <summary>
    /// Reads a QR code from PNG bytes with ZXing.
    /// </summary>
    internal static class LectorQR
    {
        public static string Leer(byte[] bytPng)
        {
            using (var imagen = new Bitmap(new MemoryStream(bytPng)))
            {
                var resultado = new ZXing.BarcodeReader().Decode(imagen);
                // Returns null when ZXing finds no code in the image.
                return resultado == null ? null : resultado.Text;
            }
        }
    }
}
