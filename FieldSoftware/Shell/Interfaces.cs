using System;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell
{
    /// <summary>
    /// A part of a program that the shell connects once the container is built and disconnects
    /// on exit.
    /// </summary>
    public interface IModule
    {
        void Connect(IContainer container);
        void Disconnect();
    }

    /// <summary>
    /// Changes the cursor by name: "WaitCursor" or "Default".
    /// </summary>
    public interface ICursorChanger
    {
        void Change(string cursor);
    }

    /// <summary>
    /// What a program sets up on the shell before it runs.
    /// </summary>
    public interface IApplicationHost
    {
        string ApplicationTitle { get; set; }
        string DefaultPage { get; set; }
        void ConfigureMenu(string name, Action action);
    }

    /// <summary>
    /// The main window.
    /// </summary>
    public interface IApplicationShell : IView
    {
    }
}

namespace CalvaVo.FieldSoftware.Shell.Presenter
{
    public interface IParentPresenter
    {
        void Attach(IView view);
    }

    /// <summary>
    /// The shell as a page sees it: the title, the two soft keys and the menu of the left key.
    /// AddMenu(name) adds a menu entry that runs the action configured for the name, or else
    /// shows the page of that name.
    /// </summary>
    public interface IMenuHost : IParentPresenter
    {
        string Title { get; set; }
        string LeftText { get; set; }
        string RightText { get; set; }
        bool LeftEnabled { get; set; }
        bool RightEnabled { get; set; }
        string CurrentPage { get; }
        IMenuHost AddMenu(string name);
        IMenuHost AddMenu(string name, string text);
        IMenuHost AddMenuSeperator();
        void ConfigureMenu(string name, Action action);
        void UnconfigureMenu(string name);
        void ClearMenus();
    }

    public interface IPagePresenter : IDisposable
    {
        void Attach(IMenuHost host);
    }
}
