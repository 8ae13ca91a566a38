/*
 * Grants a RequisitoDeAutorizacion when the user holds every requirement it lists. Requisitos is
 * split on commas, with entries trimmed and blank ones dropped. Each name must equal,
 * case-sensitively, the value of some "requisite" claim. A string with no names succeeds, and any
 * missing name leaves the requirement unmet.
 */
using Microsoft.AspNetCore.Authorization;
using Dalrazo.Mvc.Modelos;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrazo.Mvc.Handlers; 

public class HandlerDeRequisitos : AuthorizationHandler<RequisitoDeAutorizacion>
{
    public HandlerDeRequisitos()
    {
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext p_contexto, RequisitoDeAutorizacion p_requisitoDeAutorización)
    {
        var v_requisitos = p_requisitoDeAutorización.Requisitos.Split(",", System.StringSplitOptions.TrimEntries | System.StringSplitOptions.RemoveEmptyEntries);
        var v_requisitosDelUsuario = p_contexto.User.Claims
            .Where(c => c.Type == "requisite")
            .Select(c => c.Value)
            .ToArray();
        if (v_requisitos.All(r => v_requisitosDelUsuario.Contains(r))) p_contexto.Succeed(p_requisitoDeAutorización);
        return Task.CompletedTask;
    }
}
