namespace Dalrazo.CasosDeUso.Excepciones;

/// <summary>
/// La operación no está permitida.
/// </summary>
public class NoPermitidoException : DalrazoException
{
    public NoPermitidoException(string p_mensaje) : base(p_mensaje) { }
}
