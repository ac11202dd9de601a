/*
 * Declares the program's routed commands as shared static instances, so every screen that binds
 * one in a CommandBinding and every button that invokes it refer to the same object. A command
 * raised from a button travels up the element tree to the nearest binding that handles it, so one
 * Next or Save button can serve several screens. Each command's first argument is the text its
 * buttons can show, the second its name, and the third the owner type, which is this class.
 */
using System.Windows.Input;

namespace Teltebex.PalSist.UI.PalSist.Commands
{
    /// <summary>
    /// The program's commands. The screens bind their handlers (CommandBinding) and the tool bar
    /// and wizard buttons invoke them.
    /// </summary>
    public static class PalSistCommands
    {
        /// <summary>
        /// The plain record commands use the same word for their text and their name.
        /// </summary>
        public static readonly RoutedUICommand Add = new RoutedUICommand("Add", "Add", typeof(PalSistCommands));
        public static readonly RoutedUICommand Edit = new RoutedUICommand("Edit", "Edit", typeof(PalSistCommands));
        public static readonly RoutedUICommand Revert = new RoutedUICommand("Revert", "Revert", typeof(PalSistCommands));
        public static readonly RoutedUICommand Save = new RoutedUICommand("Save", "Save", typeof(PalSistCommands));
        public static readonly RoutedUICommand Delete = new RoutedUICommand("Delete", "Delete", typeof(PalSistCommands));
        public static readonly RoutedUICommand Recover = new RoutedUICommand("Recover", "Recover", typeof(PalSistCommands));
        /// <summary>
        /// Top, Next, Previous and Bottom move between records and are separate from the wizard's
        /// NextPage and PreviousPage below.
        /// </summary>
        public static readonly RoutedUICommand Top = new RoutedUICommand("Top", "Top", typeof(PalSistCommands));
        public static readonly RoutedUICommand Next = new RoutedUICommand("Next", "Next", typeof(PalSistCommands));
        public static readonly RoutedUICommand Previous = new RoutedUICommand("Previous", "Previous", typeof(PalSistCommands));
        public static readonly RoutedUICommand Bottom = new RoutedUICommand("Bottom", "Bottom", typeof(PalSistCommands));
        /// <summary>
        /// For the wizard commands the text is the button caption, such as "&lt; Back", while the
        /// name stays a plain identifier, so the two differ from here on.
        /// </summary>
        public static readonly RoutedUICommand PreviousPage = new RoutedUICommand("< Back", "PreviousPage", typeof(PalSistCommands));
        public static readonly RoutedUICommand NextPage = new RoutedUICommand("Next >", "NextPage", typeof(PalSistCommands));
        public static readonly RoutedUICommand CancelPage = new RoutedUICommand("Cancel", "CancelPage", typeof(PalSistCommands));
        public static readonly RoutedUICommand FinishPage = new RoutedUICommand("Finish", "FinishPage", typeof(PalSistCommands));
        /// <summary>
        /// The commands from here to TrailerCompleted have buttons that the trailer wizard shows
        /// only on its consignments page.
        /// </summary>
        public static readonly RoutedUICommand AddConsignment = new RoutedUICommand("Add Consignment", "AddConsignment", typeof(PalSistCommands));
        public static readonly RoutedUICommand EditConsignment = new RoutedUICommand("Edit Consignment", "EditConsignment", typeof(PalSistCommands));
        public static readonly RoutedUICommand DeleteConsignment = new RoutedUICommand("Delete Consignment", "DeleteConsignment", typeof(PalSistCommands));
        public static readonly RoutedUICommand DeleteManifest = new RoutedUICommand("Delete Manifest", "DeleteManifest", typeof(PalSistCommands));
        public static readonly RoutedUICommand TrailerCompleted = new RoutedUICommand("Trailer Completed", "TrailerCompleted", typeof(PalSistCommands));
        public static readonly RoutedUICommand UseAccountAddress = new RoutedUICommand("Use Account Address", "UseAccountAddress", typeof(PalSistCommands));
        public static readonly RoutedUICommand UseSearchFacility = new RoutedUICommand("Use Search Facility", "UseSearchFacility", typeof(PalSistCommands));
        public static readonly RoutedUICommand VerifyFTP = new RoutedUICommand("Verify FTP", "VerifyFTP", typeof(PalSistCommands));
    }
}
