using System;
using System.IO;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ExampleHost
{
    /// <summary>
    /// What a COM host does: create the runner, give it a style, offer Save As and hear of it,
    /// show it.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var runner = new COMRunner.COMRunner();
            runner.StyleTemplatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleStyle.xml");
            runner.ShowSaveAsMenuItem = true;
            runner.OnSaveAs += (filename, newStyle) => Console.WriteLine("Style saved as " + filename);
            runner.ShowModal();
        }
    }
}
