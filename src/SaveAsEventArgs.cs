using System;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
   /// <summary>
   /// Stores the new style filename and style for the SaveAsStyleEvent.
   /// </summary>
   public class SaveAsEventArgs : EventArgs
   {
      /// <summary>
      /// Gets the new style file name.
      /// </summary>
      public string Filename { get; private set; }

      /// <summary>
      /// Gets the save as style.
      /// </summary>
      public Style Style { get; private set; }

      /// <summary>
      /// Stores the new style filename and style for the SaveAsStyleEvent.
      /// </summary>
      /// <param name="filename">Style file name.</param>
      /// <param name="style">Save as style.</param>
      public SaveAsEventArgs(string filename, Style style)
      {
         // Both values are stored as passed, with no null check, and the private setters keep them
         // unchanged for every handler that receives these event args.
         this.Filename = filename;
         this.Style = style;
      }
   }
}
