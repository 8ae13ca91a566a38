/*
 * Applies JSON converter options to the MVC JsonOptions. One overload passes JsonOptions to the
 * options' Configura method. The other first fetches those options from an injection-options
 * provider through ConversoresJson.
 */
using Microsoft.AspNetCore.Mvc;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Mvc.Configuraciones
{
    public static class ConfiguracionDeConversoresJson
    {
        public static void ConfiguraConversoresJson(this JsonOptions p_opcionesJson, OpcionesDeInyeccionDeConversoresJson p_opciones)
        {
            p_opciones.Configura(p_opcionesJson);
        }

        public static void ConfiguraConversoresJson(this JsonOptions p_opcionesJson, ProveedorDeOpcionesDeInyeccion p_opciones)
        {
            ConfiguraConversoresJson(p_opcionesJson, ConversoresJson(p_opciones));
        }

        public static OpcionesDeInyeccionDeConversoresJson ConversoresJson(this ProveedorDeOpcionesDeInyeccion p_proveedor)
        {
            OpcionesDeInyeccionDeConversoresJson t_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeConversoresJson>();
            // Get-or-create: when Dame yields null, a new default instance is registered with
            // Asigna before being returned, so the result is never null.
            if (t_opciones == null)
            {
                t_opciones = new OpcionesDeInyeccionDeConversoresJson();
                p_proveedor.Asigna(t_opciones);
            }
            return t_opciones;
        }
    }
}
