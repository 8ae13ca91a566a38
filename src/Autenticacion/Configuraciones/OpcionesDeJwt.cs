using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Dalrazo.Autenticacion.Configuraciones;

/// <summary>
/// Opciones de los tokens Jwt de acceso.
/// </summary>
public class OpcionesDeJwt
{
    /// <summary>
    /// El emisor de los tokens.
    /// </summary>
    public string Emisor { get; set; }

    /// <summary>
    /// La audiencia de los tokens.
    /// </summary>
    public string Audiencia { get; set; }

    /// <summary>
    /// La clave simétrica con que se firman los tokens.
    /// </summary>
    public string ClaveDeAcceso { get; set; }

    /// <summary>
    /// Valida el emisor, la audiencia, la caducidad y la firma con ClaveDeAcceso.
    /// </summary>
    public TokenValidationParameters DameParametrosDeValidacionDeAcceso() => new TokenValidationParameters
    {
        ValidateIssuer = true,
        ValidIssuer = Emisor,
        ValidateAudience = true,
        ValidAudience = Audiencia,
        ValidateLifetime = true,
        ValidateIssuerSigningKey = true,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(ClaveDeAcceso))
    };
}
