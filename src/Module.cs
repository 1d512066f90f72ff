/*
 * Prism module found through its MEF export. The constructor registers two themes and extends the
 * shared MEF catalog with two library assemblies and any assemblies in a Modules folder beside
 * this assembly. Initialize then sets up resources, selects the Glacier theme and navigates the
 * Content, Header and Footer regions to their views. Theme registration happens in the constructor
 * so the name passed to SetCurrentTheme already has a match.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Themes;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    [ModuleExport(typeof(Module))]
    [ExcludeFromCodeCoverage]
    internal class Module : IModule
    {
        private readonly IModuleResourceManager _resourceManager;
        private readonly IRegionManager _regionManager;

        [ImportingConstructor]
        public Module(IRegionManager regionManager, IModuleResourceManager resourceManager, AggregateCatalog aggregateCatalog)
        {
            _regionManager = regionManager;
            _resourceManager = resourceManager;
            _resourceManager.RegisterTheme(new GlacierTheme());
            _resourceManager.RegisterTheme(new ShadowTheme());
            try
            {
                aggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(GalleryImages.IGalleryImageService).Assembly));
                aggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(XamlUtilities.IDialogServices).Assembly));

                var directory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", "")), "Modules");
                // A missing Modules folder throws DirectoryNotFoundException, which is caught and
                // ignored so the module still loads.
                aggregateCatalog.Catalogs.Add(new DirectoryCatalog(directory));
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Joins the outer message with each loader exception's message, one per line, for
                // a single message box; catalogs after the failing one are not added, but
                // construction completes.
                var message = ex.Message;
                foreach (var exSub in ex.LoaderExceptions)
                {
                    message = message + "\n" + exSub.Message;
                }
                MessageBox.Show(message);
            }
            catch (DirectoryNotFoundException)
            {
                // Intentionally Blank
            }
        }

        public void Initialize()
        {
            _resourceManager.Initialize();
            _resourceManager.SetCurrentTheme("Glacier");
            RegisterViewsWithRegions();
        }

        private void RegisterViewsWithRegions()
        {
            // Views are named by their type's full name, which the navigation target must match.
            _regionManager.RequestNavigate("Content", typeof(Navigation).FullName);
            _regionManager.RequestNavigate("Header", typeof(Header).FullName);
            _regionManager.RequestNavigate("Footer", typeof(Footer).FullName);
        }
    }
}
