namespace Dalrazo.CasosDeUso.Excepciones;

/// <summary>
/// El elemento buscado no existe.
/// </summary>
public class NoExisteException : DalrazoException
{
    public NoExisteException(string p_mensaje) : base(p_mensaje) { }
}
