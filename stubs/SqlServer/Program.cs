// Suplente de SQL Server: habla TDS 7.4 con el código System.Data.SqlClient sin cambios y ejecuta cada
// procedimiento almacenado como la función PostgreSQL del mismo nombre.
// Este archivo: opciones, escucha TCP (una tarea por conexión), PRELOGIN, LOGIN7 y RPC -> SELECT * FROM funcion(...).
// Uso: SqlServer [--port 1433] [--pg "Host=127.0.0.1;Database=generacionpin;Username=generacionpin;Password=generacionpin"]
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

static class Program
{
    /// <summary>Un parámetro RPC: nombre tal como llegó (p. ej. "@voRESULT"), si es de salida y su valor como texto.</summary>
    record Parametro(string Nombre, bool Salida, string? Valor);

    static readonly Regex Identificador = new("^[a-z_][a-z0-9_$]*$", RegexOptions.IgnoreCase);
    static NpgsqlDataSource pg = null!;
    static int ultimoSpid = 50;

    static async Task<int> Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);   // cp1252 de los parámetros varchar/text
        int puerto = 1433;
        string cadena = "Host=127.0.0.1;Database=generacionpin;Username=generacionpin;Password=generacionpin";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out puerto)) i++;
            else if (args[i] == "--pg" && i + 1 < args.Length) cadena = args[++i];
            else
            {
                Console.Error.WriteLine("Uso: SqlServer [--port 1433] [--pg \"<cadena de conexión Npgsql>\"]");
                return 2;
            }
        }
        pg = NpgsqlDataSource.Create(cadena);
        var escucha = new TcpListener(IPAddress.Loopback, puerto);
        escucha.Start();
        Console.WriteLine($"Suplente de SQL Server (TDS 7.4) en 127.0.0.1:{puerto} -> PostgreSQL");
        while (true)
        {
            var cliente = await escucha.AcceptTcpClientAsync();
            _ = Task.Run(() => Atender(cliente));
        }
    }

    static async Task Atender(TcpClient cliente)
    {
        using var _ = cliente;
        cliente.NoDelay = true;
        var canal = new CanalTds(cliente.GetStream(), (byte)Interlocked.Increment(ref ultimoSpid));
        try
        {
            while (await canal.LeerMensaje() is { } mensaje)
            {
                var w = new EscritorTds();
                int tamanoNuevo = 0;
                switch (mensaje.Tipo)
                {
                    case 0x12: Prelogin(w); break;
                    case 0x10: tamanoNuevo = Login(mensaje.Datos, w); break;
                    case 0x03: await Rpc(mensaje.Datos, w); break;
                    case 0x06: w.Done(0xFD, 0x20); break;                                       // atención: DONE_ATTN
                    default:                                                                    // lotes SQL, transacciones...
                        w.Error("El suplente de SQL Server solo ejecuta procedimientos almacenados (RPC)");
                        w.Done(0xFD, 0x02);
                        break;
                }
                await canal.Enviar(w.ToArray());
                if (tamanoNuevo > 0) canal.TamanoPaquete = tamanoNuevo;
            }
        }
        catch (Exception e) when (e is IOException or SocketException or EndOfStreamException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }

    /// <summary>PRELOGIN: VERSION, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT, THREADID, MARS = 0; sin TLS.</summary>
    static void Prelogin(EscritorTds w)
    {
        byte[][] opciones = [[15, 0, 0x07, 0xD0, 0, 0], [0x02], [0x00], [0, 0, 0, 0], [0x00]];
        int desplazamiento = opciones.Length * 5 + 1;
        for (int i = 0; i < opciones.Length; i++)
        {
            w.U8(i); w.U8(desplazamiento >> 8); w.U8(desplazamiento); w.U8(0); w.U8(opciones[i].Length);
            desplazamiento += opciones[i].Length;
        }
        w.U8(0xFF);
        foreach (var o in opciones) w.Bytes(o);
    }

    /// <summary>LOGIN7: acepta cualquier usuario; devuelve el tamaño de paquete pedido por el cliente.</summary>
    static int Login(byte[] d, EscritorTds w)
    {
        var r = new LectorTds(d, 8);
        int tamano = r.I32();
        if (tamano is < 512 or > 32767) tamano = 4096;
        r.Pos = 68;                                  // ibDatabase, cchDatabase
        int desde = r.U16(), caracteres = r.U16();
        r.Pos = desde;
        string bd = caracteres > 0 ? r.Ucs2(caracteres) : "master";
        w.EnvChangeTexto(1, bd, "master");
        w.EnvChangeColacion();
        w.LoginAck();
        w.EnvChangeTexto(4, tamano.ToString(), "4096");
        w.Done(0xFD, 0);
        return tamano;
    }

    /// <summary>RPC: lee procedimiento y parámetros, lo ejecuta en PostgreSQL; un error pasa a token ERROR.</summary>
    static async Task Rpc(byte[] d, EscritorTds w)
    {
        try
        {
            var r = new LectorTds(d);
            r.Pos = r.I32();                                         // ALL_HEADERS: su largo total lo incluye
            int largo = r.U16();
            if (largo == 0xFFFF) throw new NotSupportedException($"Procedimiento por ProcID {r.U16()} no soportado");
            string proc = r.Ucs2(largo);
            r.U16();                                                 // OptionFlags
            var ps = new List<Parametro>();
            while (!r.Fin)
            {
                string nombre = r.Ucs2(r.U8());
                byte estado = r.U8();
                string? valor = r.ValorParametro();
                ps.Add(new(nombre, (estado & 0x01) != 0, (estado & 0x02) != 0 ? null : valor));
            }
            await Ejecutar(proc, ps, w);
        }
        catch (Exception e)
        {
            w.Limpiar();
            w.Error(e is PostgresException pe ? pe.MessageText : e.Message);
            w.Done(0xFE, 0x02);
        }
    }

    /// <summary>Nombre de argumento PostgreSQL: sin '@' inicial y en minúsculas.</summary>
    static string Argumento(string nombre)
    {
        var a = nombre.TrimStart('@').ToLowerInvariant();
        return Identificador.IsMatch(a) ? a : throw new ArgumentException($"Nombre de parámetro no válido: {nombre}");
    }

    /// <summary>SELECT * FROM proc(arg => $1, ...) con valores sin tipo; filas, RETURNSTATUS y RETURNVALUE.</summary>
    static async Task Ejecutar(string proc, List<Parametro> ps, EscritorTds w)
    {
        string funcion = proc.Split('.')[^1].Trim('[', ']').ToLowerInvariant();   // "dbo.[X]" -> x
        if (!Identificador.IsMatch(funcion)) throw new ArgumentException($"Nombre de procedimiento no válido: {proc}");
        await using var cmd = pg.CreateCommand();
        // Nombres entre comillas ya en minúsculas: lo mismo que sin comillas, y válido aunque sea palabra reservada.
        var sql = new StringBuilder("SELECT * FROM \"").Append(funcion).Append("\"(");
        foreach (var p in ps.Where(p => !p.Salida))
        {
            if (cmd.Parameters.Count > 0) sql.Append(", ");
            cmd.Parameters.Add(new NpgsqlParameter { Value = (object?)p.Valor ?? DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown });
            sql.Append('"').Append(Argumento(p.Nombre)).Append("\" => $").Append(cmd.Parameters.Count);
        }
        cmd.CommandText = sql.Append(')').ToString();

        var cols = new List<Columna>();
        object[]? primera = null;
        long filas = 0;
        await using (var rd = await cmd.ExecuteReaderAsync())
        {
            bool vacia = rd.FieldCount == 0 || rd.FieldCount == 1 && rd.GetDataTypeName(0) == "void";
            if (!vacia)
            {
                for (int i = 0; i < rd.FieldCount; i++) cols.Add(Mapear(rd.GetName(i), rd.GetFieldType(i)));
                w.ColMetadata(cols);
                while (await rd.ReadAsync())
                {
                    var fila = new object[rd.FieldCount];
                    rd.GetValues(fila);
                    primera ??= fila;
                    filas++;
                    w.Fila(cols, fila);
                }
            }
            w.Done(0xFF, vacia ? 0x01 : 0x11, filas);                 // DONEINPROC: DONE_MORE (+ DONE_COUNT)
        }
        w.ReturnStatus(0);
        for (int i = 0; i < ps.Count; i++)
        {
            if (!ps[i].Salida) continue;
            string arg = Argumento(ps[i].Nombre);
            int k = cols.FindIndex(c => string.Equals(c.Nombre, arg, StringComparison.OrdinalIgnoreCase));
            if (k < 0) w.ReturnValue(i, ps[i].Nombre, new Columna(arg, Clase.Texto), null);
            else w.ReturnValue(i, ps[i].Nombre, cols[k], primera?[k]);
        }
        w.Done(0xFE, 0x00);
    }

    /// <summary>Tipo TDS de una columna según el tipo .NET que da Npgsql.</summary>
    static Columna Mapear(string nombre, Type t) =>
        t == typeof(long) ? new(nombre, Clase.Entero, 8)
        : t == typeof(int) ? new(nombre, Clase.Entero, 4)
        : t == typeof(short) ? new(nombre, Clase.Entero, 2)
        : t == typeof(bool) ? new(nombre, Clase.Bit)
        : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? new(nombre, Clase.Flotante)
        : t == typeof(DateTime) || t == typeof(DateOnly) ? new(nombre, Clase.FechaHora)
        : t == typeof(byte[]) ? new(nombre, Clase.Binario)
        : new(nombre, Clase.Texto);
}
