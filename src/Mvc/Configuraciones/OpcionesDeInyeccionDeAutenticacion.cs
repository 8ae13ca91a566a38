/*
 * Holds at most one authentication setup and applies it to the service collection when Configura
 * runs. UsaJwtBearer replaces any previous setup, and Quita removes it so Configura does nothing.
 * The JWT setup makes "Bearer" the default scheme for authenticate, challenge and general use. It
 * registers the JWT handler under that name, keeps the received token, and takes its validation
 * parameters from the stored OpcionesDeJwt.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Inyecciones;
using Dalrazo.Autenticacion.Configuraciones;


namespace Dalrazo.Mvc.Configuraciones
{
    /// <summary>
    /// Opciones de inyección de autenticación.
    /// </summary>
    public class OpcionesDeInyeccionDeAutenticacion : IOpcionesDeInyeccion
    {
        private IConfiguracion configuracion;


        /// <summary>
        /// Quita la configuración de autenticación.
        /// </summary>
        public void Quita() { configuracion = null; }


        /// <summary>
        /// Usa la configuración de autenticación basada en Jwt bajo la política de Bearer.
        /// </summary>
        public void UsaJwtBearer(ref OpcionesDeJwt p_opciones) { configuracion = new ConfiguracionJwtBearer(ref p_opciones); }


        internal void Configura(IServiceCollection p_servicios) { configuracion?.Configura(p_servicios); }



        // Clases y métodos privados.
        private interface IConfiguracion { void Configura(IServiceCollection p_servicios); }
        private class ConfiguracionJwtBearer : IConfiguracion
        {
            public OpcionesDeJwt opciones { get; init; }
            public ConfiguracionJwtBearer(ref OpcionesDeJwt p_opciones)
            {
                opciones = p_opciones;
            }
            public void Configura(IServiceCollection p_servicios)
            {
                p_servicios.AddAuthentication(p_opciones =>
                    {
                        // These three defaults name the same scheme registered by AddJwtBearer
                        // below, so authorization without an explicit scheme resolves to the JWT
                        // handler.
                        p_opciones.DefaultAuthenticateScheme = "Bearer";
                        p_opciones.DefaultScheme = "Bearer";
                        p_opciones.DefaultChallengeScheme = "Bearer";
                    })
                    .AddJwtBearer("Bearer", p_opciones =>
                    {
                        p_opciones.SaveToken = true;
                        // This lambda runs when the JwtBearer options are first built, not during
                        // Configura, so the validation parameters are read from opciones at that
                        // time.
                        p_opciones.TokenValidationParameters = opciones.DameParametrosDeValidacionDeAcceso();
                    });
            }
        }

    }
}
