// Stand-in for the PersonalISOGEN drawing engine (COM coclass C28FF079-C962-4E41-95F1-7175DFE76350) that
// src/Services/SampleDataService.cs starts for a preview run. The engine's handshake is its licence
// check and stays in force: this stand-in holds no licence and refuses every handshake. Execute always
// returns a non-zero code, sets ErrorText, and writes a message file into the run folder
// (RootDirectory/Project/Style/Messages) that it lists among its output files as type "MESSAGE".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.AliasSxS
{
    /// <summary>
    /// The engine's interface: a copy of the control panel's embedded interop type of the same full
    /// name (same GUID, member order and dispatch ids), so the two are equivalent types.
    /// </summary>
    [ComImport]
    [Guid("356F1DD8-D9BF-4E94-8EEB-4BB71609F2E4")]
    [TypeIdentifier]
    public interface PersonalIsogen
    {
        [DispId(1)]
        string RootDirectory { get; set; }

        [DispId(2)]
        string Project { get; set; }

        [DispId(3)]
        string Style { get; set; }

        [DispId(4)]
        string InputName { get; set; }

        [DispId(5)]
        int KeepPOD { get; set; }

        [DispId(6)]
        string Handshake { get; set; }

        [DispId(7)]
        string ErrorText { get; }

        [DispId(8)]
        IEnumerable OutputFiles { get; }

        [DispId(9)]
        int Execute();

        [DispId(10)]
        void GetHandshakeTime(ref int year, ref int month, ref int day, ref int hour, ref int minute);
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class OutputFile : QuareVo.IOutputFile
    {
        public OutputFile(string name, string type)
        {
            Name = name;
            Type = type;
        }

        /// <summary>Full path of the file.</summary>
        public string Name { get; set; }

        public string Type { get; set; }
    }

    [ComVisible(true)]
    [Guid("C28FF079-C962-4E41-95F1-7175DFE76350")]
    [ClassInterface(ClassInterfaceType.None)]
    public class PersonalIsogenEngine : PersonalIsogen
    {
        /// <summary>Return code of a run whose handshake was refused.</summary>
        public const int HandshakeRefused = 3;

        /// <summary>Output file type of the message file.</summary>
        public const string MessageFileType = "MESSAGE";

        public const string RefusalText = "Handshake refused: no licence is available to this engine, so no drawing was produced.";

        private readonly List<QuareVo.IOutputFile> _outputFiles = new List<QuareVo.IOutputFile>();

        public PersonalIsogenEngine()
        {
            ErrorText = string.Empty;
        }

        public string RootDirectory { get; set; }

        public string Project { get; set; }

        public string Style { get; set; }

        public string InputName { get; set; }

        public int KeepPOD { get; set; }

        public string Handshake { get; set; }

        public string ErrorText { get; private set; }

        public IEnumerable OutputFiles
        {
            get { return _outputFiles.ToArray(); }
        }

        /// <summary>
        /// Gives the time the handshake is to be made from: now.
        /// </summary>
        public void GetHandshakeTime(ref int year, ref int month, ref int day, ref int hour, ref int minute)
        {
            DateTime now = DateTime.Now;
            year = now.Year;
            month = now.Month;
            day = now.Day;
            hour = now.Hour;
            minute = now.Minute;
        }

        /// <summary>
        /// Checks the handshake, which this stand-in never accepts, and reports the refusal.
        /// </summary>
        public int Execute()
        {
            _outputFiles.Clear();
            ErrorText = RefusalText;

            string messageFile = WriteMessageFile();
            if (messageFile != null)
            {
                _outputFiles.Add(new OutputFile(messageFile, MessageFileType));
            }

            return HandshakeRefused;
        }

        /// <summary>
        /// Writes the refusal into Messages/&lt;input name&gt;.mes of the run folder; returns its path,
        /// or null when the run folder is not given or cannot be written.
        /// </summary>
        private string WriteMessageFile()
        {
            if (string.IsNullOrEmpty(RootDirectory) || string.IsNullOrEmpty(Project) || string.IsNullOrEmpty(Style))
            {
                return null;
            }

            string input = string.IsNullOrEmpty(InputName) ? "Run" : Path.GetFileNameWithoutExtension(InputName);
            try
            {
                string folder = Path.Combine(RootDirectory, Project, Style, "Messages");
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, input + ".mes");
                File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture,
                    "{0}{1}Input: {2}{1}Style: {3}{1}Time: {4:yyyy-MM-dd HH:mm}{1}",
                    RefusalText, Environment.NewLine, InputName, Style, DateTime.Now));
                return path;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}

namespace QuareVo
{
    /// <summary>
    /// A copy of the control panel's embedded interop type QuareVo.IOutputFile (same full name, GUID
    /// and dispatch ids), so the two are equivalent types.
    /// </summary>
    [ComImport]
    [Guid("7D0F4F21-784D-49FF-9FCC-B44F8B82FB3F")]
    [TypeIdentifier]
    public interface IOutputFile
    {
        [DispId(2)]
        string Name { get; set; }

        [DispId(3)]
        string Type { get; set; }
    }
}
