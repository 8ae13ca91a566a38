/*
 * Turns on static-file serving that also serves wwwroot content embedded in the program's own
 * assemblies. Usa stores a Configuracion holding the given options, Quita clears it, and the
 * internal Configura runs whatever is stored against the application builder. When run, it first
 * loads assemblies whose names start with "Dalrazo.". It then finds concrete classes implementing
 * IStaticFileLib and collects the embedded wwwroot roots of their assemblies. Finally it swaps the
 * environment's WebRootFileProvider for a composite of the old provider plus one embedded provider
 * per root, and only after that adds the static-file middleware.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;

using Dalrazo.Inyecciones;
using Dalrazo.Api.Modelos;
using System.Diagnostics;

namespace Dalrazo.Mvc.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de archivos estáticos.
    /// </summary>
    public class OpcionesDeConfiguracionDeArchivosEstaticos : IOpcionesDeConfiguracion
    {
        /// <summary>
        /// Null means no static-file setup; Usa and Quita overwrite it, and only the last call
        /// before Configura counts.
        /// </summary>
        private IConfiguracion configuracion;

        /// <summary>
        /// Quita la configuración de archivos estáticos.
        /// </summary>
        public void Quita() { configuracion = null; }

        /// <summary>
        /// Usa la configuración de archivos estáticos.
        /// </summary>
        public void Usa(StaticFileOptions p_opciones = null) { configuracion = new Configuracion(p_opciones); }

        /// <summary>
        /// Does nothing when Usa was never called or Quita was called after it.
        /// </summary>
        internal void Configura(IApplicationBuilder p_aplicacion) => configuracion?.Configura(p_aplicacion);


        // Clases y métodos privados.
        private interface IConfiguracion { void Configura(IApplicationBuilder p_aplicacion); }
        /// <summary>
        /// Null options fall through to the parameterless UseStaticFiles, which uses the framework
        /// defaults.
        /// </summary>
        private class Configuracion : IConfiguracion
        {
            private readonly StaticFileOptions opciones;

            public Configuracion(StaticFileOptions p_opciones) { opciones = p_opciones; }

            public void Configura(IApplicationBuilder p_aplicacion) { UseLibsStaticFiles(p_aplicacion); }

            /// <summary>
            /// Fixes the marker interface to IStaticFileLib; only assemblies declaring a class that
            /// implements it contribute embedded files.
            /// </summary>
            private void UseLibsStaticFiles(IApplicationBuilder app) => UseLibsStaticFiles<IStaticFileLib>(app);
            private void UseLibsStaticFiles<T>(IApplicationBuilder app)
            {
                var env = app.ApplicationServices.GetRequiredService<IWebHostEnvironment>();
                // The web root provider must be replaced before UseStaticFiles, since the default
                // middleware reads WebRootFileProvider when its options give no FileProvider.
                UsaFicherosEstaticosIncrustados<T>(env);
                if (opciones == null) app.UseStaticFiles();
                else app.UseStaticFiles(opciones);
            }
            private void UsaFicherosEstaticosIncrustados<T>(IWebHostEnvironment p_entorno, bool p_cargaEnsamblados = true)
            {
                // Loading first lets GetAssemblies below see referenced "Dalrazo." assemblies that
                // no code has touched yet.
                if (p_cargaEnsamblados) AssembliesTools.LoadAllAssemblies();
                var types = GetAllTypesImplementingInterfaceT<T>(AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()));
                UsaFicherosEstaticosIncrustados(p_entorno, types.ToArray());
            }
            private void UsaFicherosEstaticosIncrustados(IWebHostEnvironment env, params Type[] assemblyTypes)
            {
                // Distinct keeps an assembly with several implementing classes from producing
                // duplicate providers.
                var assemblies = assemblyTypes.Select(t => t.Assembly).Distinct();
                var allDesiredFilePaths = assemblies.SelectMany(a => GetFilePathsFromAssembly(a))
                    .Distinct();

                RegisterAssembliesStaticFilesFilePaths(env, allDesiredFilePaths);
            }
            private IEnumerable<Type> GetAllTypesImplementingInterfaceT<T>(IEnumerable<Type> p_tipos)
            {
                var TipoDestino = typeof(T);
                // Keeps only non-abstract classes that list T among their interfaces.
                return p_tipos.Where(p_tipo => TipoDestino.IsAssignableFrom(p_tipo) && p_tipo.GetInterfaces().Contains(TipoDestino) && !p_tipo.IsAbstract && p_tipo.IsClass)
                                .Distinct();
            }
            /// <summary>
            /// The existing web root is added first, so the CompositeFileProvider finds a physical
            /// file before an embedded file with the same path.
            /// </summary>
            private void RegisterAssembliesStaticFilesFilePaths(IWebHostEnvironment env, IEnumerable<(Assembly, string)> filePaths)
            {
                foreach (var v in filePaths) System.Diagnostics.Debug.WriteLine("Included static files => " + v.Item1.GetName().FullName + " " + v.Item2);
                var fileProviders = new List<IFileProvider>();
                fileProviders.Add(env.WebRootFileProvider);
                fileProviders.AddRange(filePaths.Select(t => new ManifestEmbeddedFileProvider(t.Item1, t.Item2)));
                env.WebRootFileProvider = new CompositeFileProvider(fileProviders);
            }
            /// <summary>
            /// Yields one (assembly, root) pair per embedded wwwroot root. For example,
            /// "Lib.wwwroot.css.site.css" has no ".Areas." and maps to "wwwroot".
            /// "Lib.Areas.Admin.wwwroot.js.app.js" gives root "Lib.Areas.Admin.wwwroot." and
            /// subPath "/Areas/Admin/wwwroot/"; trimming the first and last characters gives
            /// "Areas/Admin/wwwroot". Distinct collapses the many files under one root into a
            /// single pair.
            /// </summary>
            private IEnumerable<(Assembly, string)> GetFilePathsFromAssembly(Assembly a)
            {
                return (from rn in a.GetManifestResourceNames()
                        where rn.Contains(".wwwroot.")
                        let hasArea = rn.Contains(".Areas.")
                        let root = rn.Substring(0, rn.LastIndexOf(".wwwroot.") + ".wwwroot.".Length)
                        let subPath = !hasArea ? "" : root.Substring(root.IndexOf(".Areas.")).Replace('.', '/')
                        select (a, hasArea ? subPath.Substring(1, subPath.Length - 2) : "wwwroot"))
                    .Distinct();
            }

            // Clases estáticas auxiliares.
            internal static class AssembliesTools
            {
                /// <summary>
                /// v_cargados records every seen assembly name. The first pass records names
                /// already loaded, and the second pass loads references recursively, so the logged
                /// count difference is the number newly added by the scan.
                /// </summary>
                public static void LoadAllAssemblies(bool includeFramework = false)
                {
                    var v_cargados = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();

                    Debug.WriteLine(">> Ensamblados ya cargados:");
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                                                                    .Where(a => (includeFramework || DebeSerCargado(a.FullName)) && !v_cargados.ContainsKey(a.FullName)))
                    {
                        v_cargados.TryAdd(assembly.FullName, true);
                        Debug.WriteLine(">>>> " + assembly.FullName);
                    }

                    var v_numeroInicial = v_cargados.Keys.Count();
                    var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                    // Only assemblies whose name starts with "Dalrazo." are scanned for
                    // references, even when includeFramework is true.
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => DebeSerCargado(a.FullName)))
                    {
                        LoadReferencedAssemblies(assembly);
                    }

                    Debug.WriteLine($"\n>> Ensamblados cargados tras escaneo ({v_cargados.Keys.Count - v_numeroInicial} ensamblados en {stopwatch.ElapsedMilliseconds} milisegundos):");
                    foreach (var k in v_cargados.Keys.OrderBy(k => k)) Debug.WriteLine($">>>> {k}");

                    void LoadReferencedAssemblies(Assembly assembly)
                    {
                        foreach (var assemblyName in assembly.GetReferencedAssemblies()
                            .Where(a => (includeFramework || DebeSerCargado(a.FullName)) && !v_cargados.ContainsKey(a.FullName)))
                        {
                            // Depth-first: a reference's own references are loaded before its name
                            // is recorded.
                            LoadReferencedAssemblies(Assembly.Load(assemblyName));
                            v_cargados.TryAdd(assemblyName.FullName, true);
                            Debug.WriteLine($"\n>> REFERENCED ASSEMBLY => {assemblyName.FullName}");
                        }
                    }
                }
                internal static bool DebeSerCargado(string assemblyName)
                {
                    // A case-sensitive prefix test on the full assembly name.
                    return assemblyName.StartsWith("Dalrazo.");
                }
            }
        }
    }
}
