/*
 * Collects the standard authorization kinds requested through Usa and registers them in the
 * service collection, in the order added, when Configura runs. Usa appends without checking, so
 * requesting a kind twice registers it twice. Quita removes every entry of the given kind. Roles
 * calls AddAuthorization. Requisitos registers ProveedorDePoliticaDeRequisitos as the singleton
 * policy provider and HandlerDeRequisitos as a singleton authorization handler.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Inyecciones;
using Dalrazo.Mvc.Servicios;
using Dalrazo.Mvc.Handlers;

namespace Dalrazo.Mvc.Configuraciones
{
    /// <summary>
    /// Opciones de inyección de autorización.
    /// </summary>
    public class OpcionesDeInyeccionDeAutorizacion : IOpcionesDeInyeccion
    {
        /// <summary>
        /// Un tipo de autorización estandar.
        /// </summary>
        public enum AutorizacionEstandar { Roles, Requisitos }

        private interface IConfiguracion { void Configura(IServiceCollection p_servicios); }
        private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();


        /// <summary>
        /// Quita un tipo de autorización determinado.
        /// </summary>
        public void Quita(AutorizacionEstandar p_tipo) 
        { 
            // Matches are copied with ToList first, because removing from configuraciones while
            // enumerating it would throw.
            var v_configuracionesAQuitar = configuraciones
                .Where(c => c is Configuracion v_configuracion && v_configuracion.Tipo == p_tipo)
                .ToList();
            foreach (var c in v_configuracionesAQuitar)
            {
                configuraciones.Remove(c);
            }
        }


        /// <summary>
        /// Usa un tipo de autorización determinado.
        /// </summary>
        public void Usa(AutorizacionEstandar p_tipo) { configuraciones.Add(new Configuracion(p_tipo)); }

        /// <summary>
        /// Runs in insertion order; an empty list registers nothing.
        /// </summary>
        internal void Configura(IServiceCollection p_servicios) { foreach (var c in configuraciones) { c.Configura(p_servicios); } }


        // Clases y métodos privados.
        private class Configuracion : IConfiguracion
        {
            public AutorizacionEstandar Tipo { get; init; }

            public Configuracion(AutorizacionEstandar p_tipo) { Tipo = p_tipo; }

            public void Configura(IServiceCollection p_servicios)
            {
                switch (Tipo)
                {
                    case AutorizacionEstandar.Roles:
                        p_servicios.AddAuthorization();
                        break;
                    case AutorizacionEstandar.Requisitos:
                        p_servicios.AddSingleton<IAuthorizationPolicyProvider, ProveedorDePoliticaDeRequisitos>();
                        p_servicios.AddSingleton<IAuthorizationHandler, HandlerDeRequisitos>();
                        break;
                    // Reached only for a value outside the two enum members, for example an
                    // integer cast to AutorizacionEstandar. Usa accepts such a value, so the
                    // exception surfaces later, at Configura.
                    default:
                        throw new NotSupportedException();
                }
            }
        }
    }
}
