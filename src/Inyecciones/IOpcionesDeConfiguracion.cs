namespace Dalrazo.Inyecciones;

/// <summary>
/// Opciones que configuran la canalización de la aplicación.
/// </summary>
public interface IOpcionesDeConfiguracion
{
}
