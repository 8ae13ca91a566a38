using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;

using Dalrazo.Inyecciones;
using Dalrazo.Mvc.Middlewares;

namespace Dalrazo.Mvc.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de middlewares.
    /// </summary>
    public class OpcionesDeConfiguracionDeMiddlewares : IOpcionesDeConfiguracion
    {
        /// <summary>
        /// La interfaz de una configuración.
        /// </summary>
        public interface IConfiguracion { void Configura(IApplicationBuilder p_aplicacion); }

        /// <summary>
        /// The order of this list is the order in which stages join the pipeline, so a position set
        /// here is a stage's place in the request flow.
        /// </summary>
        private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();



        /// <summary>
        /// Incluye una configuración en la posición indicada.
        /// </summary>
        public void Incluye<T>(int p_posicion, T configuracion) where T : IConfiguracion { configuraciones.Insert(p_posicion, configuracion); }


        /// <summary>
        /// Quita las configuraciones del tipo indicado.
        /// </summary>
        public void Quita<T>() where T : IConfiguracion
        {
            // The matches are copied first because removing from the list while enumerating it
            // would throw.
            var v_configuracionesAQuitar = configuraciones
                .Where(c => c is T)
                .ToList();
            foreach (var c in v_configuracionesAQuitar)
            {
                configuraciones.Remove(c);
            }
        }


        /// <summary>
        /// Quita la configuración de la posición indicada.
        /// </summary>
        public void Quita(int p_posicion) { configuraciones.RemoveAt(p_posicion); }


        /// <summary>
        /// Incluye en la pila de middlewares el tipo indicado con los argumentos indicados.
        /// </summary>
        public void Incluye(int p_posicion, Type p_tipo, params object[] p_argumentos) => configuraciones.Insert(p_posicion, new ConfiguracionAMedida(p_tipo, p_argumentos));


        /// <summary>
        /// Incluye en la pila de middlewares una configuración adhoc.
        /// </summary>
        public void Incluye(int p_posicion, Action<IApplicationBuilder> p_configuracion) => configuraciones.Insert(p_posicion, new ConfiguracionAMedidaLibre(p_configuracion));
        /// <summary>
        /// Stages are added in list order. For example routing must come before authentication,
        /// authorization and endpoints for those to see the chosen endpoint.
        /// </summary>
        internal void Configura(IApplicationBuilder p_aplicacion) { foreach (var c in configuraciones) { c.Configura(p_aplicacion); } }




        /// <summary>
        /// Incluye en la pila de middlewares los middlewares de autenticación en la posición indicada.
        /// </summary>
        public void IncluyeAutenticacion(int posicion) => this.Incluye(posicion, new ConfiguracionAutenticacion());

        /// <summary>
        /// Incluye en la pila de middlewares los middlewares de autorización en la posición indicada.
        /// </summary>
        public void IncluyeAutorizacion(int posicion) => this.Incluye(posicion, new ConfiguracionAutorizacion());

        /// <summary>
        /// Incluye en la pila de middlewares los middlewares de Cors en la posición indicada.
        /// </summary>
        public void IncluyeCors(int posicion) => this.Incluye(posicion, new ConfiguracionCors());

        /// <summary>
        /// Incluye en la pila de middlewares los middlewares de routing en la posición indicada.
        /// </summary>
        public void IncluyeRouting(int posicion) => this.Incluye(posicion, new ConfiguracionRouting());

        /// <summary>
        /// Incluye en la pila de middlewares los middlewares de endpoints en la posición indicada.
        /// </summary>
        public void IncluyeEndpoints(int posicion, Action<IEndpointRouteBuilder> p_configuracion = null) => this.Incluye(posicion, new ConfiguracionEndpoints(p_configuracion));

        /// <summary>
        /// Incluye en la pila de middlewares los middlewares estandar o a medida en la posición indicada.
        /// </summary>
        public void IncluyeEstandarOAMedida(int posicion) => this.Incluye(posicion, new ConfiguracionEstandarOAMedida());


        /// <summary>
        /// Incluye en la pila de middlewares los middlewares de excepciones en la posición indicada.
        /// </summary>
        public void IncluyeExcepciones(int posicion) => this.Incluye(posicion, new ConfiguracionExcepciones());



        /// <summary>
        /// Quita la configuración del middleware de autenticación.
        /// </summary>
        public void QuitaAutenticacion() => this.Quita<ConfiguracionAutenticacion>();

        /// <summary>
        /// Quita la configuración del middleware de autorización.
        /// </summary>
        public void QuitaAutorizacion() => this.Quita<ConfiguracionAutorizacion>();

        /// <summary>
        /// Quita la configuración del middleware de CORS.
        /// </summary>
        public void QuitaCors() => this.Quita<ConfiguracionCors>();

        /// <summary>
        /// Quita la configuración del middleware de routing.
        /// </summary>
        public void QuitaRouting() => this.Quita<ConfiguracionRouting>();

        /// <summary>
        /// Quita la configuración del middleware de endpoints.
        /// </summary>
        public void QuitaEndpoints() => this.Quita<ConfiguracionEndpoints>();

        /// <summary>
        /// Quita la configuración del middleware estandar o a medida.
        /// </summary>
        public void QuitaEstandarOAMedida() => this.Quita<ConfiguracionEstandarOAMedida>();


        /// <summary>
        /// Quita la configuración del middleware de excepciones.
        /// </summary>
        public void QuitaExcepciones() => this.Quita<ConfiguracionExcepciones>();



        // Clases y métodos privados.
        private class ConfiguracionAutenticacion : IConfiguracion
        {
            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseAuthentication(); }
        }
        private class ConfiguracionAutorizacion : IConfiguracion
        {
            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseAuthorization(); }
        }
        private class ConfiguracionCors : IConfiguracion
        {
            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseCors(); }
        }
        private class ConfiguracionEstandarOAMedida : IConfiguracion
        {
            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseMiddleware<MiddlewareEstandarOAMedida>(); }
        }
        private class ConfiguracionExcepciones : IConfiguracion
        {
            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseMiddleware<MiddlewareDeExcepciones>(); }
        }
        private class ConfiguracionRouting : IConfiguracion
        {
            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseRouting(); }
        }
        private class ConfiguracionEndpoints : IConfiguracion
        {
            private readonly Action<IEndpointRouteBuilder> configure;

            public ConfiguracionEndpoints(Action<IEndpointRouteBuilder> p_configure) { configure = p_configure; }

            public void Configura(IApplicationBuilder p_aplicacion)
            {
                // With no delegate only controllers are mapped, so Razor pages or hubs need a
                // custom delegate.
                if (configure == null) p_aplicacion.UseEndpoints(endpoints => { endpoints.MapControllers(); });
                else p_aplicacion.UseEndpoints(configure);
            }
        }
        private class ConfiguracionAMedida : IConfiguracion
        {
            private readonly Type tipo;
            private readonly object[] argumentos;

            public ConfiguracionAMedida(Type p_tipo, params object[] p_argumentos)
            {
                tipo = p_tipo;
                argumentos = p_argumentos;
            }

            public void Configura(IApplicationBuilder p_aplicacion) { p_aplicacion.UseMiddleware(tipo, argumentos); }
        }
        private class ConfiguracionAMedidaLibre : IConfiguracion
        {
            private readonly Action<IApplicationBuilder> configuracion;

            public ConfiguracionAMedidaLibre(Action<IApplicationBuilder> p_configuracion) { configuracion = p_configuracion; }

            /// <summary>
            /// A null delegate is stored without a check and only fails here when the pipeline is
            /// built.
            /// </summary>
            public void Configura(IApplicationBuilder p_aplicacion) { configuracion(p_aplicacion); }
        }
    }
}
