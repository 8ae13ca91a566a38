using Dalrazo.Api.Modelos;

namespace Dalrazo.Ejemplo;

/// <summary>
/// Marca este ensamblado como librería con archivos estáticos incrustados en su wwwroot.
/// </summary>
public class LibreriaDeEjemplo : IStaticFileLib
{
}
