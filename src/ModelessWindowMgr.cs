using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WpfModelessMgr
{
  /// <summary>
  /// Manages a list of modeless dialog windows.  You can set a certain window property to serve as an ID,
  /// and this manager can use that to prevent or filter multiple instances of the same or similar modeless dialog,
  /// or even of the same dialog (if you don't provide a unique ID property name).
  /// ModelessWindowMgr also can handle shutting down all modeless windows it contains,
  /// e.g. to help shut down the parent application gracefully.
  /// 
  /// Note that this doesn't handle your application keeping all modeless dialogs in front (focus),
  /// or the proper window fading when you click on the parent and focus is returned to the top window.
  /// That's handled in the ShowDialog method of the IModelessWindow interface.
  /// </summary>
  public class ModelessWindowMgr
  {
    #region Member Variables
    /// <summary>
    /// Holds the name of the property to use for window ID or
    /// empty/null to indicate that there is no ID and so more than one
    /// of a given modeless window type can be displayed.
    /// </summary>
    public string IDProperty { get; set; }
    /// <summary>
    /// Set whether a new modeless dialog of the same id or basic type
    /// should replace the old one (true) or be blocked (false).
    /// </summary>
    public bool ReplaceIfOpen { get; set; }
    /// <summary>
    /// Indicates whether multiple windows of a given type / ID should be allowed.
    /// Can only be set to false if IDProperty is set to a valid ID.
    /// </summary>
    public bool AllowDuplicates { get; set; }
    /// <summary>
    /// The list of managed modeless windows.
    /// </summary>
    private List<IModelessWindow> Windows { get; set; }

    #endregion Member Variables

    #region Constructor
    /// <summary>
    /// Creates the manager to handle windows with a specified behavior for
    /// new windows of the same type as an existing one.
    /// </summary>
    /// <param name="idPropertyName">Can be empty or null to indicate that there is no modeless ID and
    /// so more than one of a given modeless window type can be displayed.  The property name provided is
    /// a specific property for the modeless IWindow, in case they differ for one reason or another
    /// (e.g. for data records you want to type by the row ID per type of record).</param>
    /// <param name="replace">If there is already a modeless dialog of this ID (or type), should new modeless dialog requests be blocked (false)
    /// or replace (true).</param>
    /// <param name="allowDuplicates">Indicates whether duplicate dialogs of matching ID/type/etc. are allowed.</param>
    public ModelessWindowMgr(string idPropertyName, bool replace, bool allowDuplicates = false)
    {
      ReplaceIfOpen = replace;
      IDProperty = idPropertyName;
      // With no ID property there is nothing to match on, so duplicates are forced on regardless
      // of allowDuplicates.
      AllowDuplicates = string.IsNullOrEmpty(idPropertyName) ? true : allowDuplicates;
      Windows = new List<IModelessWindow>();
    }

    #endregion Constructor

    #region Shutdown Methods
    /// <summary>
    /// Closes all open windows being managed.  Done as part of shutting down
    /// the parent application.
    /// </summary>
    public void RemoveAll()
    {
      // Works on a filtered copy because RemoveThese removes each entry from Windows while it
      // iterates; nulls are dropped here and then cleared below.
      List<IModelessWindow> windows = Windows.Where(x => x != null).ToList();
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);

      // Clears anything left, including null entries that were never closed.
      Windows.Clear();
    }

    /// <summary>
    /// Close the first modeless dialog of a specified ID
    /// </summary>
    /// <param name="id">The ID to use</param>
    public void RemoveFirstWithID(object id)
    {
      // FirstOrDefault yields null when nothing matches, so this list always holds one element;
      // RemoveThese skips closing a null entry and only calls Remove with it.
      List<IModelessWindow> windows = new List<IModelessWindow>() { Windows.FirstOrDefault(x => HasID(x, id)) };
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);
    }

    /// <summary>
    /// Close the last modeless dialog of a specified ID
    /// </summary>
    /// <param name="id">The ID to use</param>
    public void RemoveLastWithID(object id)
    {
      // Like RemoveFirstWithID, the list always has one element, null when no window matches.
      List<IModelessWindow> windows = new List<IModelessWindow>() { Windows.LastOrDefault(x => HasID(x, id)) };
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);
    }

    /// <summary>
    /// Close all modeless dialogs of a specified ID
    /// </summary>
    /// <param name="id">The ID to use</param>
    public void RemoveAllWithID(object id)
    {
      List<IModelessWindow> windows = Windows.Where(x => HasID(x, id)).ToList();
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);
    }

    /// <summary>
    /// Tells whether a window's ID equals id.  IDString and IDInt are read through IModelessWindow
    /// (as Find does), other names as Window properties; a null ID value is no match.
    /// </summary>
    /// <param name="window">The managed window.</param>
    /// <param name="id">The ID to compare with.</param>
    private bool HasID(IModelessWindow window, object id)
    {
      Type idType = new string[] { "IDString", "IDInt" }.Contains(this.IDProperty) ? typeof(IModelessWindow) : typeof(Window);
      return object.Equals(idType.GetProperty(IDProperty).GetValue(window), id);
    }

    /// <summary>
    /// Close the first instance of type of windowType
    /// </summary>
    /// <param name="windowType">The type of modeless window.</param>
    public void RemoveFirstWindowOfType(Type windowType)
    {
      // Matches the exact runtime type only; subclasses of windowType are not found. The list
      // always holds one element, possibly null.
      List<IModelessWindow> windows = new List<IModelessWindow>() { Windows.FirstOrDefault(x => x.GetType() == windowType) };
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);
    }

    /// <summary>
    /// Close the last instance of type of windowType
    /// </summary>
    /// <param name="windowType">The type of modeless window.</param>
    public void RemoveLastWindowOfType(Type windowType)
    {
      List<IModelessWindow> windows = new List<IModelessWindow>() { Windows.LastOrDefault(x => x.GetType() == windowType) };
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);
    }

    /// <summary>
    /// Close all instances of type of windowType
    /// </summary>
    /// <param name="windowType">The type of modeless dialog window.</param>
    public void RemoveAllWindowsOfType(Type windowType)
    {
      List<IModelessWindow> windows = Windows.Where(x => x.GetType() == windowType).ToList();
      if (windows != null && windows.Count > 0)
        RemoveThese(windows);
    }

    /// <summary>
    /// Close and remove list of windows.
    /// </summary>
    /// <param name="windows"></param>
    protected void RemoveThese(List<IModelessWindow> windows)
    {
      // Removes by value from both lists, so a window listed twice is closed once per occurrence.
      while (windows.Count > 0)
      {
        IModelessWindow window = windows[0];
        if (window != null)
          ((Window)window).Close();
        // Dropped from the managed list even when null, so a null entry still leaves both lists
        // and the loop ends.
        Windows.Remove(window);
        windows.Remove(window);
      }
    }


    #endregion Shutdown Methods

    #region Add Methods
    /// <summary>
    /// Add a modeless dialog window to open with prevention against duplicates current configuration (class parameter settings).
    /// </summary>
    /// <param name="owner">The window owning the modeless dialog (e.g. MainWindow).</param>
    /// <param name="window">The modeless dialog window to add.</param>
    /// <param name="showNow">Defaults to true to run the Show method on the added window.
    /// If set to false, you must show the window yourself (casting to (System.Windows.Window) first since the screen object is stored
    /// as type IModelessWindow).</param>
    public void Add(Window owner, IModelessWindow window, bool showNow = true)
    {
      if (owner == null)
        throw new ArgumentNullException("owner");

      if (window == null)
        throw new ArgumentNullException("window");

      // A window that is not a System.Windows.Window is ignored silently: it is neither shown nor
      // tracked.
      if (window is System.Windows.Window)
      {
        IModelessWindow found = null;
        bool addit = false;
        if (this.AllowDuplicates)
        {
          // don't need to check - always add/duplicates are allowed
          addit = true;
        }
        else
        {
          if ((found = this.Find(window)) != null)
          {
            // already have a matching dialog open
            // Replacing closes the old dialog and shows the new one in its place.
            if (this.ReplaceIfOpen)
            {
              ((Window)found).Close();
              Windows.Remove(found);
              found = null;
              addit = true;
            }
            else
            {
              // Blocking closes the new window; the open one comes forward below.
              ((Window)window).Close();
              window = null;
            }
          }
          else
            addit = true;
        }
        if (addit)
        {
          // HandleModeless runs before Show so the Owner and its Closing handler are set first.
          window.HandleModeless(owner);
          Windows.Add(window);
          // A dialog that closes (e.g. by its close button) leaves the list, so it no longer matches.
          ((Window)window).Closed += (sender, e) => Windows.Remove((IModelessWindow)sender);
          if (showNow)
            ((Window)window).Show();
        }
        else
        {
          // Only reached when a match was found and ReplaceIfOpen is false, so found is non-null
          // here.
          Window foundWindow = (Window)found;
          if (foundWindow.Visibility != Visibility.Visible)
            foundWindow.Show();
          // A minimized window is restored rather than focused; focus follows the state change.
          if (foundWindow.WindowState == WindowState.Minimized)
            foundWindow.WindowState = WindowState.Normal;
          else
            foundWindow.Focus();
        }
      }
    }
    #endregion Add Methods

    #region Finder
    /// <summary>
    /// Finds an item in the modeless window list based on the target item having the same ID (string or int)
    /// or matching the property of the target item identified by member variable IDProperty.
    /// </summary>
    /// <param name="window">The window being added to the collection, tested to see if the collection already has it
    /// based on the ID property.</param>
    /// <returns>The found window or null if none found.</returns>
    protected IModelessWindow Find(IModelessWindow window)
    {
      IModelessWindow rv = null;
      try
      {
        // IDString and IDInt belong to the interface, not to Window, so they are read through
        // IModelessWindow; the string compare lets an int ID match a string ID, e.g. IDInt 42
        // matches IDString "42".
        if (new string[] { "IDString", "IDInt" }.Contains(this.IDProperty))
        {
          string id = typeof(IModelessWindow).GetProperty(IDProperty).GetValue(window).ToString();
          // Because of the OR, any open window with the same IDString or the same IDInt counts as
          // a match.
          rv = Windows.FirstOrDefault(x => (x.IDString == id || x.IDInt.ToString() == id));
        }
        else
        {
          // Other names are read as Window properties; if a value is null, Equals throws and the
          // catch below turns it into no match.
          object searchProp = typeof(Window).GetProperty(IDProperty).GetValue(window);
          rv = Windows.FirstOrDefault(
            x => typeof(Window).GetProperty(IDProperty).GetValue(x).Equals(searchProp));
        }
      }
      catch (Exception)
      {
      }

      return rv;
    }
    #endregion Finder
  }
}
