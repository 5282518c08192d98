/*
 * Shows a modem's properties in a form and saves them to a CSV file on request. Display must run
 * before the view's Save event is handled, because it stores the serial number and builds the list
 * of name and value rows that OnSave writes and the view binds to. Saving disables the save
 * control, and only a later Display enables it again.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
    using CalvaVo.FieldSoftware.Presenter;

    public class ModemPropertyFormPresenter
        : BasePresenter
    {
        private IModemPropertyForm view;
        private IMediator mediator;
        private IList< ModemPropertyFormViewModel > properties;
        private string serialNumber;

        public ModemPropertyFormPresenter( IModemPropertyForm view, IMediator mediator )
        {
            this.view = view;
            this.mediator = mediator;
            this.view.Save += this.OnSave;
        }

        public void OnSave( object sender, EventArgs e )
        {
            this.view.SaveEnabled = false;
            // The file goes in an ORION folder under the user's Personal folder and is named from
            // the serial number and the current time in sortable format, with colons replaced by
            // hyphens because colons are not allowed in Windows file names; FileMode.Create
            // overwrites a file of the same name.
            var fi = new[] { Environment.GetFolderPath( Environment.SpecialFolder.Personal ), "ORION", string.Format("Modem Properties {0}_{1}.csv",serialNumber,DateTime.Now.ToString("s").Replace(':','-'))  }.EnsureFileLocation();
            using ( var fs = new FileStream( fi.FullName, FileMode.Create ) )
            {
                using ( var sw = new StreamWriter( fs ) )
                {
                    sw.WriteLine( "Name, Property" );
                    // Rows follow the enumeration order of the dictionary passed to Display; if
                    // Display has not run, the list is null and this loop throws.
                    foreach ( var item in properties )
                    {
                        sw.Write( item.Title.EscapeCsv() );
                        sw.Write( "," );
                        sw.Write( item.Description.EscapeCsv() );
                        sw.WriteLine();
                    }
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        public void Display( string serialNumber, IDictionary<string, string> values)
        {
            this.serialNumber = serialNumber;
            properties = values
                .Select( item => new ModemPropertyFormViewModel( item.Key, item.Value ) )
                .ToList();
            this.view.ChangeCulture( Resources.Culture );
            this.view.Title = Resources.Modem_Properties;
            this.view.SaveEnabled = true;
            this.view.DataContext = properties;
            this.view.Display();
        }

        protected override void DisposeManaged()
        {
            if ( this.view != null )
            {
                // Detaching the handler before disposing keeps the view from calling back into
                // this presenter, and clearing the field makes a second dispose skip this block.
                this.view.Save -= this.OnSave;
                this.view.SafeDispose();
                this.view = null;
            }
        }
    }
}
