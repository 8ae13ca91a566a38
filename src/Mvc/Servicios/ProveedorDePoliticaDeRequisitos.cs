using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;
using Dalrazo.Mvc.Modelos;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Dalrazo.Mvc.Servicios; 

public class ProveedorDePoliticaDeRequisitos : DefaultAuthorizationPolicyProvider
{
    private readonly ConcurrentDictionary<string, AuthorizationPolicy> politicasDeRequisitos = new ConcurrentDictionary<string, AuthorizationPolicy>(StringComparer.OrdinalIgnoreCase);

    public ProveedorDePoliticaDeRequisitos(IOptions<AuthorizationOptions> p_opcionesDeAutorizacion) : base(p_opcionesDeAutorizacion)
    {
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
            // Caches the built policy in a thread-safe dictionary, so concurrent first requests
            // neither write the shared options nor get different policies for the same name.
            policy = politicasDeRequisitos.GetOrAdd(policyName, p_nombre => new AuthorizationPolicyBuilder()
              .AddRequirements(new RequisitoDeAutorizacion(p_nombre))
              .Build());
        }
        return policy;
    }
}
