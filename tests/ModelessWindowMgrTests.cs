/*
 * xUnit tests that run ModelessWindowMgr against real WPF windows. Each test runs on its own STA
 * thread with a shown owner window, adds TestDialog instances and checks their visibility, owner,
 * window state and Closed-event count. TestDialog counts its Closed events, so AssertClosed and
 * AssertOpen can tell closed dialogs from open ones without reading the manager's state.
 * OtherDialog derives from TestDialog so that removal by type can be checked for exact-type
 * matching.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Xunit;

namespace WpfModelessMgr.Tests
{
  /// <summary>
  /// A small modeless dialog implemented as IModelessWindow's comments describe; it counts its Closed events.
  /// </summary>
  public class TestDialog : Window, IModelessWindow
  {
    public TestDialog(string id = null)
    {
      this.IDString = id;
      // Title copies the ID so that a manager keyed on "Title" can be tested; a null ID gives an
      // empty title.
      this.Title = id ?? "";
      this.Closed += (sender, e) => this.ClosedCount++;
    }

    public int ClosedCount { get; private set; }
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
      // Once this has run, closing the owner also closes the dialog, so dialogs a test leaves open
      // close when RunOnSta closes the owner.
      owner.Closing += new CancelEventHandler(Owner_Closing);
    }

    public void Owner_Closing(object sender, CancelEventArgs e)
    {
      this.Close();
    }
  }

  /// <summary>
  /// A second dialog type, for the jobs that close by type.
  /// </summary>
  public class OtherDialog : TestDialog
  {
  }

  public class ModelessWindowMgrTests
  {
    #region Helpers
    /// <summary>
    /// Runs a test on its own STA thread with a shown owner window, then closes the owner.
    /// </summary>
    private static void RunOnSta(Action<Window> test)
    {
      // Holds any failure from the STA thread, because an exception thrown there would not reach
      // the xUnit thread.
      Exception error = null;
      Thread thread = new Thread(() =>
      {
        try
        {
          Window owner = new Window();
          owner.Show();
          test(owner);
          owner.Close();
        }
        catch (Exception e)
        {
          error = e;
        }
        finally
        {
          // Shutting down the dispatcher in finally lets the thread finish even when the test
          // throws, so Join returns.
          Dispatcher.CurrentDispatcher.InvokeShutdown();
        }
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      thread.Join();
      // Rethrowing through ExceptionDispatchInfo keeps the original stack trace when the failure
      // surfaces on the test thread.
      if (error != null)
        ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Exactly one Closed event means the dialog closed once; more than one also fails the test.
    /// </summary>
    private static void AssertClosed(params TestDialog[] dialogs)
    {
      foreach (TestDialog dialog in dialogs)
        Assert.Equal(1, dialog.ClosedCount);
    }

    /// <summary>
    /// Zero Closed events means the dialog is still open.
    /// </summary>
    private static void AssertOpen(params TestDialog[] dialogs)
    {
      foreach (TestDialog dialog in dialogs)
        Assert.Equal(0, dialog.ClosedCount);
    }
    #endregion Helpers

    #region Add
    [Fact]
    public void AddWithDuplicatesAllowed_ShowsAndTracksEachDialog()
    {
      RunOnSta(owner =>
      {
        // With a null ID property name, the test expects three dialogs that share an ID to be
        // tracked side by side. Passing false to Add sets the owner without showing the dialog.
        ModelessWindowMgr mgr = new ModelessWindowMgr(null, false);
        TestDialog first = new TestDialog("same"), second = new TestDialog("same"), notShown = new TestDialog("same");
        mgr.Add(owner, first);
        mgr.Add(owner, second);
        mgr.Add(owner, notShown, false);

        Assert.All(new[] { first, second }, x => Assert.Equal(Visibility.Visible, x.Visibility));
        Assert.NotEqual(Visibility.Visible, notShown.Visibility);
        Assert.All(new[] { first, second, notShown }, x => Assert.Same(owner, x.Owner));

        mgr.RemoveAll();
        AssertClosed(first, second, notShown);
      });
    }

    [Fact]
    public void AddBlockingDuplicate_ClosesNewAndBringsOpenForward()
    {
      RunOnSta(owner =>
      {
        ModelessWindowMgr mgr = new ModelessWindowMgr("IDString", false);
        TestDialog open = new TestDialog("notes"), again = new TestDialog("notes");
        mgr.Add(owner, open);
        // Minimizing first lets the test check that the blocked duplicate restores the open dialog
        // to Normal.
        open.WindowState = WindowState.Minimized;
        mgr.Add(owner, again);

        AssertClosed(again);
        AssertOpen(open);
        Assert.Equal(Visibility.Visible, open.Visibility);
        Assert.Equal(WindowState.Normal, open.WindowState);

        // A hidden dialog is shown again; one the user closed no longer blocks a new request.
        open.Hide();
        mgr.Add(owner, new TestDialog("notes"));
        Assert.Equal(Visibility.Visible, open.Visibility);
        open.Close();
        TestDialog reopened = new TestDialog("notes");
        mgr.Add(owner, reopened);
        AssertOpen(reopened);
        Assert.Equal(Visibility.Visible, reopened.Visibility);

        // IDInt 42 is the same ID as IDString "42".
        TestDialog byInt = new TestDialog() { IDInt = 42 }, byString = new TestDialog("42");
        mgr.Add(owner, byInt);
        mgr.Add(owner, byString);
        AssertClosed(byString);
        AssertOpen(byInt);
      });
    }

    [Fact]
    public void AddReplacingDuplicate_ClosesOpenAndShowsNew()
    {
      RunOnSta(owner =>
      {
        // True as the second argument makes the test expect the newer dialog to close and replace
        // the open one with the same ID.
        ModelessWindowMgr mgr = new ModelessWindowMgr("IDString", true);
        TestDialog open = new TestDialog("x"), replacement = new TestDialog("x");
        mgr.Add(owner, open);
        mgr.Add(owner, replacement);

        AssertClosed(open);
        Assert.Equal(Visibility.Visible, replacement.Visibility);
        Assert.Same(owner, replacement.Owner);

        mgr.RemoveAll();
        AssertClosed(replacement);
      });
    }

    [Fact]
    public void AddWithNullArgument_ThrowsNamingIt()
    {
      RunOnSta(owner =>
      {
        ModelessWindowMgr mgr = new ModelessWindowMgr(null, false);
        TestDialog dialog = new TestDialog();
        // ParamName must equal the parameter names "owner" and "window".
        Assert.Equal("owner", Assert.Throws<ArgumentNullException>(() => mgr.Add(null, dialog)).ParamName);
        Assert.Equal("window", Assert.Throws<ArgumentNullException>(() => mgr.Add(owner, null)).ParamName);
      });
    }
    #endregion Add

    #region Remove
    [Fact]
    public void RemoveWithID_ClosesOnlyMatchingDialogs()
    {
      RunOnSta(owner =>
      {
        // The manager is keyed on Title, which TestDialog copies from its ID. With this third
        // argument the test expects all four dialogs, three of them titled "x", to stay open after
        // Add.
        ModelessWindowMgr mgr = new ModelessWindowMgr("Title", false, true);
        TestDialog x1 = new TestDialog("x"), y = new TestDialog("y"), x2 = new TestDialog("x"), x3 = new TestDialog("x");
        foreach (TestDialog dialog in new[] { x1, y, x2, x3 })
          mgr.Add(owner, dialog);

        // First and last follow the order of addition: x1 is removed first, then x3, which leaves
        // x2.
        mgr.RemoveFirstWithID("x");
        AssertClosed(x1);
        AssertOpen(y, x2, x3);

        mgr.RemoveLastWithID("x");
        AssertClosed(x3);
        AssertOpen(y, x2);

        // An ID with no match closes nothing and must not throw.
        mgr.RemoveAllWithID("none");
        AssertOpen(y, x2);

        mgr.RemoveAllWithID("x");
        AssertClosed(x2);
        AssertOpen(y);
      });
    }

    [Fact]
    public void RemoveAllWithIDString_SkipsDialogsWithNoID()
    {
      RunOnSta(owner =>
      {
        ModelessWindowMgr mgr = new ModelessWindowMgr("IDString", false);
        // noID is added first, so RemoveAllWithID must step over a dialog whose IDString is null
        // before it reaches "a".
        TestDialog a = new TestDialog("a"), b = new TestDialog("b"), noID = new TestDialog();
        mgr.Add(owner, noID);
        mgr.Add(owner, a);
        mgr.Add(owner, b);

        mgr.RemoveAllWithID("a");
        AssertClosed(a);
        AssertOpen(b, noID);
      });
    }

    [Fact]
    public void RemoveWindowsOfType_ClosesOnlyThatExactType()
    {
      RunOnSta(owner =>
      {
        ModelessWindowMgr mgr = new ModelessWindowMgr(null, false);
        // OtherDialog is a subclass of TestDialog, so exact-type matching must leave o1 and o2
        // open throughout.
        TestDialog t1 = new TestDialog(), o1 = new OtherDialog(), t2 = new TestDialog(), t3 = new TestDialog(), o2 = new OtherDialog();
        foreach (TestDialog dialog in new[] { t1, o1, t2, t3, o2 })
          mgr.Add(owner, dialog);

        mgr.RemoveFirstWindowOfType(typeof(TestDialog));
        AssertClosed(t1);
        AssertOpen(o1, t2, t3, o2);

        mgr.RemoveLastWindowOfType(typeof(TestDialog));
        AssertClosed(t3);
        AssertOpen(o1, t2, o2);

        // Only t2 is still open of the TestDialog instances, so removing all of that type closes
        // it alone.
        mgr.RemoveAllWindowsOfType(typeof(TestDialog));
        AssertClosed(t2);
        AssertOpen(o1, o2);
      });
    }
    #endregion Remove
  }
}
