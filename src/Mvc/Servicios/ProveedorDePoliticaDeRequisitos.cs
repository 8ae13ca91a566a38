using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;
using Dalrazo.Mvc.Modelos;
using System.Threading.Tasks;

namespace Dalrazo.Mvc.Servicios; 

public class ProveedorDePoliticaDeRequisitos : DefaultAuthorizationPolicyProvider
{
    private readonly AuthorizationOptions opcionesDeAutorizacion;

    public ProveedorDePoliticaDeRequisitos(IOptions<AuthorizationOptions> p_opcionesDeAutorizacion) : base(p_opcionesDeAutorizacion)
    {
        opcionesDeAutorizacion = p_opcionesDeAutorizacion.Value;
    }

    /// <summary>
    /// Any policy name not already defined becomes a requirement built from that name, for example
    /// "a,b".
    /// </summary>
    public async override Task<AuthorizationPolicy> GetPolicyAsync(string policyName)
    {
        var policy = await base.GetPolicyAsync(policyName);
        if (policy is null)
        {
            policy = new AuthorizationPolicyBuilder()
              .AddRequirements(new RequisitoDeAutorizacion(policyName))
              .Build();
            // Caches the built policy in the options so later lookups of the same name find it
            // through the base provider.
            opcionesDeAutorizacion.AddPolicy(policyName, policy);
        }
        return policy;
    }
}
