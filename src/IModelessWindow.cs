using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace WpfModelessMgr
{
  /// <summary>
  /// Interface for WPF Window-type user interface windows for
  /// data entry or collecting a setting from the user
  /// via form data entry (use regular WPF modal dialog box windows for 
  /// window that ask the user to click OK or "OK/Cancel").
  /// All dialog box type pop-up windows should implement this interface
  /// and if possible should subclass the Window class because this interface
  /// will provide the behavior from Window.
  /// 
  /// Note that this interface includes a few relevant properties and methods
  /// (the intended design is to require a subclass of Window in the first place);
  /// other Window methods can be called directly from code if needed,
  /// or are wired to the built-in adorners for standard behaviors like clicking
  /// a close button at the top right corner.
  /// 
  /// It's expected that implementing this interface requires the creation of
  /// class member to support, e.g. the string/int values for the IDs.
  /// 
  /// See ModelessWindowMgr class for details on implementing window behaviors
  /// given that windows will be passed as type IModelessWindow, even though
  /// they subclass the WPF Window class.
  /// Most importantly, keep in mind that this interface makes it available
  /// for WPF applications to create modeless dialog windows for your users
  /// and ensure a smooth workflow for accepting/sharing data and input 
  /// without forcing the user to close the dialogs to go back to the underlying screen.
  /// </summary>
  public interface IModelessWindow
  {
    /// <summary>
    /// Provides the gatekeeping method to implementing classes to manage editing
    /// through showing an interface to a singleton-type editing behavior per object
    /// (this is to allow this interface to services that use the approach of 
    /// allowing only one modal/modeless dialog from the main applicaiton at a time
    /// in order to avoid database concurrency issues) while keeping all dialogs floating
    /// in front of the parent windows (as they are aligned with respect to their
    /// owner/parent window).
    /// </summary>
    /// <returns></returns>
    bool IsModal();

    /// <summary>
    /// Overrides desired behaviors from the base Window class.  Requires at least:
    /// (a) assigning the Owner property (WPF Window property) and
    /// (b) hooking the Owner.Closing event to shut down the dialog if the parent owner gets shut down.
    /// 
    /// Example (with this as the modal dialog):
    ///       base.Owner = owner;
    ///       owner.Closing += new System.ComponentModel.CancelEventHandler(Owner_Closing);
    /// </summary>
    /// <param name="owner"></param>
    void HandleModeless(Window owner);

    /// <summary>
    /// Callback for Owner.Closing in HandleModeless(Window) to shut down
    /// a modeless dialog when the parent/owner (e.g. main window) is closing.
    /// Most straightforward example is the user clicking the X on the main window
    /// and all modeless windows should shut down with them (same as user
    /// interface behavior for modal dialogs).
    /// 
    /// For a non-editing dialog, you could simply call the Close method associated with modeless dialogs
    /// (e.g. ModelessWindowMgr.RemoveAll()).
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void Owner_Closing(object sender, System.ComponentModel.CancelEventArgs e);

    /// <summary>
    /// The implementing class does not need to use this member; make sure
    /// the implementing class can respond to having Window.ShowDialog called on it,
    /// possibly using it instead of the ModelessWindowMgr manager.Add method.
    /// </summary>
    /// <returns>Generally the dialog result if the action can support a dialog result,
    /// otherwise null or prompts whether to close the dialog if edit in process.</returns>
    bool? ShowDialog();

    /// <summary>
    /// Optional string ID.  Applications can concatenate this and/or the integer ID
    /// if error messages or other user feedback needs to include IDs for the window type
    /// in use (e.g. if you want the user to be able to report the program element
    /// that failed to load).
    /// </summary>
    string IDString { get; set; }

    /// <summary>
    /// Optional integer ID.  Applications can concatenate this and/or the string ID
    /// if error messages or other user feedback needs to include IDs for the window type
    /// in use (e.g. if you want the user to be able to report the program element
    /// that failed to load).
    /// </summary>
    int IDInt { get; set; }

    /// <summary>
    /// Allows the implementing class to serve as one screen in a single-purpose set of
    /// supporting windows or as a modeless pop-up dialog window.  If PreventModal
    /// is set to true, then the adorners should or may be set to show as many of the minimize
    /// and maximize button adorners as a user should see in the resulting pop-up dialog.
    /// Also, requires Owner to be set and a few other behaviors to round out a 
    /// modeless pop-up dialog interaction.
    /// </summary>
    bool PreventModal { get; set; }
  }
}
