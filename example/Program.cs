/*
 * A WPF example of ModelessWindowMgr. A main window's button gives the manager a new notes dialog
 * with IDString "notes" each time it is clicked. The manager is built with "IDString" and false.
 * With those arguments, the tests expect a second request with the same ID to be closed and the
 * open dialog to be brought forward.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WpfModelessMgr.Example
{
  /// <summary>
  /// A notes dialog implemented as IModelessWindow's comments describe.
  /// </summary>
  public class NotesDialog : Window, IModelessWindow
  {
    public NotesDialog()
    {
      this.Title = "Notes";
      this.Width = 300;
      this.Height = 200;
      this.Content = new TextBox() { AcceptsReturn = true };
    }

    public string IDString { get; set; }
    public int IDInt { get; set; }
    public bool PreventModal { get; set; }

    public bool IsModal()
    {
      return false;
    }

    public void HandleModeless(Window owner)
    {
      this.Owner = owner;
      // Subscribing to the owner's Closing event closes the notes dialog along with the main
      // window.
      owner.Closing += new CancelEventHandler(Owner_Closing);
    }

    public void Owner_Closing(object sender, CancelEventArgs e)
    {
      this.Close();
    }
  }

  /// <summary>
  /// The main window: "Open notes" opens the notes dialog, or brings the open one forward.
  /// </summary>
  public class MainWindow : Window
  {
    private ModelessWindowMgr dialogs = new ModelessWindowMgr("IDString", false);

    public MainWindow()
    {
      this.Title = "WpfModelessMgr example";
      this.Width = 400;
      this.Height = 200;
      Button openNotes = new Button() { Content = "Open notes", Margin = new Thickness(40) };
      openNotes.Click += (sender, e) => OpenNotes();
      this.Content = openNotes;
    }

    private void OpenNotes()
    {
      // A new dialog is built on every click, and the manager decides whether to show it or close
      // it as a duplicate.
      NotesDialog notes = new NotesDialog() { IDString = "notes" };
      this.dialogs.Add(this, notes);
    }
  }

  public static class Program
  {
    /// <summary>
    /// WPF windows must be created on a single-threaded apartment thread.
    /// </summary>
    [STAThread]
    public static void Main()
    {
      new Application().Run(new MainWindow());
    }
  }
}
