using System;

namespace Dalrazo.CasosDeUso.Excepciones;

/// <summary>
/// Excepción de la aplicación: sin excepción interna es un error de la solicitud, con ella un error interno.
/// </summary>
public class DalrazoException : Exception
{
    public DalrazoException(string p_mensaje) : base(p_mensaje) { }

    public DalrazoException(string p_mensaje, Exception p_excepcionInterna) : base(p_mensaje, p_excepcionInterna) { }
}
