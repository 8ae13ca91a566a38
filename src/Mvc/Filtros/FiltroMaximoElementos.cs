/*
 * Caps action arguments whose parameters carry ElementosLimitadosAttribute at the Cantidad of
 * OpcionesFiltroMaximoElementos, resolved from request services on each call. Before the action
 * runs, each marked parameter keeps an int value at or below the cap, or is lowered to the cap. A
 * marked parameter with no bound argument is filled with the cap. Nothing happens after the
 * action.
 */
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Dalrazo.Mvc.Atributos;
using Dalrazo.Mvc.Configuraciones;
using System.Linq;
using System.Reflection;

namespace Dalrazo.Mvc.Filtros;

public class FiltroMaximoElementos : IActionFilter
{
    public void OnActionExecuting(ActionExecutingContext context)
    {
        var v_opcionesDelFiltro = context
                .HttpContext
                .RequestServices
                .GetRequiredService<IOptions<OpcionesFiltroMaximoElementos>>()
                .Value;
        var v_maximoElementoPermitido = v_opcionesDelFiltro.Cantidad;
        var v_parametrosLimitados = (context.ActionDescriptor as ControllerActionDescriptor)?
            .MethodInfo.GetParameters()
            .Where(p => p.GetCustomAttributes()
                .Any(a => a is ElementosLimitadosAttribute)
            );
        // Non-controller actions yield null here, and actions without marked parameters leave
        // every argument untouched.
        if (v_parametrosLimitados is null || !v_parametrosLimitados.Any()) return;
        foreach (var parametro in v_parametrosLimitados)
        {
            if (context.ActionArguments.ContainsKey(parametro.Name))
            {
                // Only int values are compared, and a null or non-int argument stays as bound;
                // with Cantidad 50, a bound 200 becomes 50 while 30 is kept.
                var pageSize = context.ActionArguments[parametro.Name] as int?;
                if (pageSize.HasValue && pageSize.Value > v_maximoElementoPermitido)
                {
                    context.ActionArguments[parametro.Name] = v_maximoElementoPermitido;
                }
            }
            else
            {
                context.ActionArguments[parametro.Name] = v_maximoElementoPermitido;
            }
        }
    }

    public void OnActionExecuted(ActionExecutedContext context)
    {
    }
}
