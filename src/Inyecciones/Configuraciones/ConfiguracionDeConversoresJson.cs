/*
 * Configures the MVC JsonOptions by passing them to
 * OpcionesDeInyeccionDeConversoresJson.Configura. Given a ProveedorDeOpcionesDeInyeccion instead,
 * ConversoresJson fetches the stored options through Dame. A null result leads to a new default
 * instance, which is assigned to the provider with Asigna before it is returned and applied.
 */
using Microsoft.AspNetCore.Mvc;
using Dalrazo.Mvc.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones; 

public static class ConfiguracionDeConversoresJson 
{
    public static void ConfiguraConversoresJson(this JsonOptions p_opcionesJson, OpcionesDeInyeccionDeConversoresJson p_opciones) 
       => p_opciones.Configura(p_opcionesJson);

    public static void ConfiguraConversoresJson(this JsonOptions p_opcionesJson, ProveedorDeOpcionesDeInyeccion p_opciones) 
       => p_opcionesJson.ConfiguraConversoresJson(p_opciones.ConversoresJson());

    public static OpcionesDeInyeccionDeConversoresJson ConversoresJson(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        var v_resultado = p_proveedor.Dame<OpcionesDeInyeccionDeConversoresJson>();
        if (v_resultado is not null) return v_resultado;
        v_resultado = new OpcionesDeInyeccionDeConversoresJson();
        p_proveedor.Asigna(v_resultado);
        return v_resultado;
    }

}
