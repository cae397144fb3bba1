namespace Gartano.GeneracionPin.Negocio.General
{
    /// <summary>
    /// Unidad del rango de generacion (los mismos codigos que el rango de bloqueo)
    /// </summary>
    public enum EnumeradoresRangoGeneracion
    {
        /// <summary>
        /// These codes must match the stored range codes. Semana is 3 and Dia is 4, so they are not
        /// in order of length.
        /// </summary>
        Minuto = 1,
        Hora = 2,
        Semana = 3,
        Dia = 4,
        Mes = 5,
        Anio = 6
    }

    /// <summary>
    /// Estado que responde GPIN_CliBloqueados_Consulta: 1 cuando el cliente esta bloqueado
    /// </summary>
    public enum EnumeradoresBloqueo
    {
        /// <summary>
        /// ConsultaClienteBloqueado returns 1 for a blocked client, so Inactivo (1) means blocked
        /// in GpinClienteNeg.
        /// </summary>
        Activo = 0,
        Inactivo = 1
    }

    /// <summary>
    /// Nivel de correccion de errores del QR (L, M, Q, H), guardado como texto en VNivelComplejidad
    /// </summary>
    public enum EnumeradoresNivelComplejidadQR
    {
        BajoNivel = 1,
        Medio = 2,
        Cuartil = 3,
        AltoNivel = 4
    }
}
