// Suplente de SQL Server: habla TDS 7.4 con el código System.Data.SqlClient sin cambios y ejecuta cada
// procedimiento almacenado como la función PostgreSQL del mismo nombre.
// Este archivo: paquetes TDS (lectura/escritura), lectura de los valores de parámetros RPC y escritura de tokens.
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Tipos con los que el suplente devuelve columnas y parámetros de salida.</summary>
enum Clase { Entero, Bit, Flotante, FechaHora, Texto, Binario }

/// <summary>Una columna de resultado (o el tipo de un RETURNVALUE). Tamano: bytes del entero (1/2/4/8).</summary>
record Columna(string Nombre, Clase Clase, int Tamano = 0);

/// <summary>Mensajes TDS sobre un socket: cabecera de 8 bytes, mensajes repartidos en varios paquetes.</summary>
sealed class CanalTds(Stream flujo, byte spid)
{
    public int TamanoPaquete = 4096;
    byte idPaquete;

    /// <summary>Lee un mensaje completo (hasta el paquete con EOM). Null si el cliente cerró.</summary>
    public async Task<(byte Tipo, byte[] Datos)?> LeerMensaje()
    {
        var cabecera = new byte[8];
        var datos = new MemoryStream();
        while (true)
        {
            try { await flujo.ReadExactlyAsync(cabecera); }
            catch (EndOfStreamException) { return null; }
            int largo = BinaryPrimitives.ReadUInt16BigEndian(cabecera.AsSpan(2));
            var cuerpo = new byte[largo - 8];
            await flujo.ReadExactlyAsync(cuerpo);
            datos.Write(cuerpo);
            if ((cabecera[1] & 0x01) != 0) return (cabecera[0], datos.ToArray());
        }
    }

    /// <summary>Envía un mensaje de respuesta (tipo 0x04) partido en paquetes del tamaño negociado.</summary>
    public async Task Enviar(byte[] datos)
    {
        int maximo = TamanoPaquete - 8, desde = 0;
        do
        {
            int n = Math.Min(maximo, datos.Length - desde);
            var paquete = new byte[n + 8];
            paquete[0] = 0x04;
            paquete[1] = (byte)(desde + n == datos.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(paquete.AsSpan(2), (ushort)(n + 8));
            paquete[5] = spid;
            paquete[6] = ++idPaquete;
            Array.Copy(datos, desde, paquete, 8, n);
            await flujo.WriteAsync(paquete);
            desde += n;
        } while (desde < datos.Length);
        await flujo.FlushAsync();
    }
}

/// <summary>Lector little-endian de un mensaje del cliente.</summary>
sealed class LectorTds(byte[] b, int pos = 0)
{
    static readonly DateTime Base1900 = new(1900, 1, 1), Base0001 = new(1, 1, 1);
    static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);

    public int Pos = pos;
    public bool Fin => Pos >= b.Length;
    public byte U8() => b[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public uint U32() => (uint)I32();
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Ucs2(int caracteres) => Encoding.Unicode.GetString(Bytes(caracteres * 2));
    int U24() { int v = b[Pos] | b[Pos + 1] << 8 | b[Pos + 2] << 16; Pos += 3; return v; }
    long Entero(int n) => n switch { 1 => U8(), 2 => (short)U16(), 4 => I32(), _ => (long)U64() };

    /// <summary>Lee TYPE_INFO y el valor de un parámetro RPC y lo devuelve como texto para PostgreSQL (null = NULL).</summary>
    public string? ValorParametro()
    {
        var ic = CultureInfo.InvariantCulture;
        byte tipo = U8();
        switch (tipo)
        {
            case 0x26: { U8(); int n = U8(); return n == 0 ? null : Entero(n).ToString(ic); }              // INTN
            case 0x68: { U8(); int n = U8(); return n == 0 ? null : U8() != 0 ? "true" : "false"; }          // BITN
            case 0x6D:                                                                                        // FLTN
            {
                U8(); int n = U8();
                return n == 0 ? null : n == 4 ? BitConverter.Int32BitsToSingle(I32()).ToString("R", ic)
                                              : BitConverter.Int64BitsToDouble((long)U64()).ToString("R", ic);
            }
            case 0x6F:                                                                                        // DATETIMN
            {
                U8(); int n = U8();
                if (n == 0) return null;
                var f = n == 4 ? Base1900.AddDays(U16()).AddMinutes(U16())
                               : Base1900.AddDays(I32()).AddMilliseconds(Math.Round(U32() / 0.3));
                return f.ToString("yyyy-MM-dd HH:mm:ss.fff", ic);
            }
            case 0x28: return U8() == 0 ? null : Base0001.AddDays(U24()).ToString("yyyy-MM-dd", ic);         // DATEN
            case 0x2A:                                                                                        // DATETIME2N
            {
                int escala = U8(), n = U8();
                if (n == 0) return null;
                long tiempo = 0;
                for (int i = 0; i < n - 3; i++) tiempo |= (long)U8() << (8 * i);
                for (int i = escala; i < 7; i++) tiempo *= 10;
                return Base0001.AddDays(U24()).AddTicks(tiempo).ToString("yyyy-MM-dd HH:mm:ss.fffffff", ic);
            }
            case 0x24: { U8(); int n = U8(); return n == 0 ? null : new Guid(Bytes(16)).ToString(); }         // GUID
            case 0x6A: case 0x6C:                                                                             // DECIMALN / NUMERICN
            {
                U8(); U8(); int escala = U8(), n = U8();
                if (n == 0) return null;
                bool positivo = U8() == 1;
                var digitos = new BigInteger(Bytes(n - 1), isUnsigned: true).ToString(ic).PadLeft(escala + 1, '0');
                if (escala > 0) digitos = digitos.Insert(digitos.Length - escala, ".");
                return positivo ? digitos : "-" + digitos;
            }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:                                 // (N)VAR/CHAR, VAR/BINARY
            {
                int maximo = U16();
                if (tipo is not (0xA5 or 0xAD)) Pos += 5;                                                     // colación
                byte[]? datos;
                if (maximo == 0xFFFF) datos = Plp();
                else { int n = U16(); datos = n == 0xFFFF ? null : Bytes(n); }
                return Convertir(tipo, datos);
            }
            case 0x23: case 0x63: case 0x22:                                                                  // TEXT, NTEXT, IMAGE
            {
                I32();
                if (tipo != 0x22) Pos += 5;
                int n = I32();
                return Convertir(tipo, n == -1 ? null : Bytes(n));
            }
            // Types with no case here, such as money, time, datetimeoffset, xml and table-valued
            // parameters, fail the whole call, although SQL Server accepts them as RPC parameters.
            default: throw new NotSupportedException($"Tipo TDS 0x{tipo:X2} no soportado por el suplente");
        }
    }

    /// <summary>Valor PLP (varchar(max) etc.): longitud total de 8 bytes y trozos de 4 bytes de largo hasta un trozo 0.</summary>
    byte[]? Plp()
    {
        if (U64() == ulong.MaxValue) return null;
        var datos = new MemoryStream();
        for (int n; (n = I32()) != 0;) datos.Write(Bytes(n));
        return datos.ToArray();
    }

    /// <summary>
    /// Non-Unicode character data is always decoded as code page 1252, ignoring the collation bytes
    /// skipped above, whereas SQL Server uses the code page of the collation sent with the
    /// parameter.
    /// </summary>
    static string? Convertir(byte tipo, byte[]? datos) => datos == null ? null : tipo switch
    {
        0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(datos),
        0xA5 or 0xAD or 0x22 => @"\x" + Convert.ToHexString(datos),
        _ => Cp1252.GetString(datos),
    };
}

/// <summary>Escritor de tokens de respuesta (little-endian).</summary>
sealed class EscritorTds
{
    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x409, CI/AS, sort id 52 (página de códigos 1252).</summary>
    public static readonly byte[] Colacion = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly DateTime Base0001 = new(1, 1, 1);

    readonly MemoryStream m = new();
    public byte[] ToArray() => m.ToArray();
    public void Limpiar() => m.SetLength(0);

    public void U8(int v) => m.WriteByte((byte)v);
    public void U16(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); m.Write(s); }
    public void I32(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); m.Write(s); }
    public void I64(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); m.Write(s); }
    public void Bytes(ReadOnlySpan<byte> b) => m.Write(b);
    public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Token con largo de 2 bytes delante del cuerpo.</summary>
    void ConLargo(byte token, Action cuerpo)
    {
        U8(token);
        long pos = m.Position;
        U16(0);
        cuerpo();
        long fin = m.Position;
        m.Position = pos;
        U16((int)(fin - pos - 2));
        m.Position = fin;
    }

    public void EnvChangeTexto(int tipo, string nuevo, string viejo) => ConLargo(0xE3, () => { U8(tipo); BVarChar(nuevo); BVarChar(viejo); });
    public void EnvChangeColacion() => ConLargo(0xE3, () => { U8(7); U8(5); Bytes(Colacion); U8(0); });

    /// <summary>
    /// Always announces TDS 7.4 and version 15.0.2000 under the fixed name Microsoft SQL Server,
    /// where a real server reports its own build.
    /// </summary>
    public void LoginAck() => ConLargo(0xAD, () =>
    {
        U8(1);                                   // interfaz SQL_TSQL
        Bytes([0x74, 0x00, 0x00, 0x04]);         // TDS 7.4
        BVarChar("Microsoft SQL Server");
        Bytes([15, 0, 0x07, 0xD0]);              // 15.0.2000
    });

    public void Error(string mensaje, int numero = 50000, int clase = 16) => ConLargo(0xAA, () =>
    {
        I32(numero); U8(1); U8(clase);
        UsVarChar(mensaje);
        BVarChar("SqlServerStandIn"); BVarChar(""); I32(1);
    });

    /// <summary>DONE (0xFD), DONEPROC (0xFE) o DONEINPROC (0xFF).</summary>
    public void Done(int token, int estado, long filas = 0) { U8(token); U16(estado); U16(0xC1); I64(filas); }

    public void ColMetadata(IReadOnlyList<Columna> cols)
    {
        U8(0x81); U16(cols.Count);
        // Every column goes out with user type 0 and only the nullable flag set, whatever the
        // source column allows, unlike SQL Server, which sets these per column.
        foreach (var c in cols) { I32(0); U16(0x0001); TypeInfo(c); BVarChar(c.Nombre); }
    }

    public void Fila(IReadOnlyList<Columna> cols, object?[] valores)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++) Valor(cols[i], valores[i]);
    }

    public void ReturnStatus(int v) { U8(0x79); I32(v); }

    public void ReturnValue(int ordinal, string nombre, Columna c, object? valor)
    {
        U8(0xAC); U16(ordinal); BVarChar(nombre); U8(0x01); I32(0); U16(0x0001);
        TypeInfo(c); Valor(c, valor);
    }

    /// <summary>
    /// Results use only these six wire types: integers as INTN, decimals and floats as 8-byte FLTN,
    /// dates as DATETIME2 with scale 7, and all text as NVARCHAR(MAX), unlike SQL Server, which
    /// reports each column's declared type.
    /// </summary>
    void TypeInfo(Columna c)
    {
        switch (c.Clase)
        {
            case Clase.Entero: U8(0x26); U8(c.Tamano); break;
            case Clase.Bit: U8(0x68); U8(1); break;
            case Clase.Flotante: U8(0x6D); U8(8); break;
            case Clase.FechaHora: U8(0x2A); U8(7); break;                 // DATETIME2N escala 7: exacto al microsegundo
            case Clase.Texto: U8(0xE7); U16(0xFFFF); Bytes(Colacion); break;  // NVARCHAR(MAX)
            case Clase.Binario: U8(0xA5); U16(0xFFFF); break;              // VARBINARY(MAX)
        }
    }

    void Valor(Columna c, object? v)
    {
        if (v is null or DBNull)
        {
            if (c.Clase is Clase.Texto or Clase.Binario) I64(-1); else U8(0);
            return;
        }
        switch (c.Clase)
        {
            case Clase.Entero:
                long n = Convert.ToInt64(v, CultureInfo.InvariantCulture);
                U8(c.Tamano);
                for (int i = 0; i < c.Tamano; i++) U8((int)(n >> (8 * i)));
                break;
            case Clase.Bit: U8(1); U8((bool)v ? 1 : 0); break;
            case Clase.Flotante: U8(8); I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, CultureInfo.InvariantCulture))); break;
            case Clase.FechaHora:
                var f = v is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                long tiempo = f.TimeOfDay.Ticks;
                int dias = (int)((f.Date - Base0001).Ticks / TimeSpan.TicksPerDay);
                U8(8);
                for (int i = 0; i < 5; i++) U8((int)(tiempo >> (8 * i)));
                for (int i = 0; i < 3; i++) U8(dias >> (8 * i));
                break;
            default:
                var datos = v as byte[] ?? Encoding.Unicode.GetBytes(v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture) ?? "");
                I64(datos.Length);
                if (datos.Length > 0) { I32(datos.Length); Bytes(datos); }
                I32(0);
                break;
        }
    }
}
