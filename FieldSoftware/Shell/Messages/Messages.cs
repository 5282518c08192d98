using System.Globalization;

namespace CalvaVo.FieldSoftware.Shell.Messages
{
    /// <summary>
    /// Shows the page of that name; with includeBreadcrumb the current page is kept in the back
    /// history.
    /// </summary>
    public class ChangePage
    {
        public ChangePage(string pageName)
            : this(pageName, true)
        {
        }

        public ChangePage(string pageName, bool includeBreadcrumb)
        {
            PageName = pageName;
            IncludeBreadcrumb = includeBreadcrumb;
        }

        public string PageName { get; private set; }
        public bool IncludeBreadcrumb { get; private set; }
    }

    /// <summary>
    /// Goes back the given number of pages in the history.
    /// </summary>
    public class BackPage
    {
        public BackPage()
            : this(1)
        {
        }

        public BackPage(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    /// <summary>
    /// Removes a page from the back history: by name every entry of it, by number that many of
    /// the most recent entries.
    /// </summary>
    public class ClearBackHistory
    {
        public ClearBackHistory(string pageName)
        {
            PageName = pageName;
        }

        public ClearBackHistory(int count)
        {
            Count = count;
        }

        public string PageName { get; private set; }
        public int Count { get; private set; }
    }

    public class ExitApplication
    {
    }

    /// <summary>
    /// Published when a soft key is pressed, before the shell's own action; a subscriber that sets
    /// Cancel stops that action.
    /// </summary>
    public class LeftSoftKeyPressed
    {
        public bool Cancel { get; set; }
    }

    public class RightSoftKeyPressed
    {
        public bool Cancel { get; set; }
    }
}

namespace CalvaVo.FieldSoftware.Messages
{
    public class CultureChanged
    {
        public CultureChanged(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; private set; }
    }
}
