/*
 * A search-criteria row made of three panels (a search-by button, an optional selection button and
 * an optional value text box) bound through a BindingSource to the data context. The view model's
 * SelectionVisible and TextVisible values flow into the matching properties, whose setters show or
 * hide panels and rerun UpdateFieldPositions to resize them. Key handlers move focus among the
 * visible fields and call the owner's focusNext or focusPrevious delegates at either end. Clicks
 * and keys become events stored in the Events list under string keys, and the DataContext setter
 * gives the view model callbacks to focus the selection button or the text box.
 */
using System;
using System.ComponentModel;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Native;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Domain;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.View{
	/// <summary>
    /// This is a usercontrol that provides the criteria to drill down a list, such as jobs
	/// </summary>
	public class SearchCriteriaControl : BaseUserControl
	{
		
		/// <summary>
		/// Each key links an event's add and remove accessors to every CallEvent that raises it, so
		/// all uses of a key must stay identical.
		/// </summary>
		private const string deleteKey= "SearchControl.Delete"; 
		private const string expandSearchByKey = "SearchControl.ExpandSearchBy"; 
		private const string expandSelectionKey = "SearchControl.ExpandSelection"; 
		private const string textChangeKey = "SearchControl.textChange"; 
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBox1;
		private ImageButtonControl imageButtonControl1;
		private System.Windows.Forms.Button btnSearchCriteria;
		private System.Windows.Forms.Label lblSearchBy;
		private System.Windows.Forms.Label lblCriteria2;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.BindingSource bsDataContext;
		private ImageButtonControl btnDelete;
		private System.Windows.Forms.Panel pSearchBy;
		private System.Windows.Forms.Panel pText;
		private System.Windows.Forms.Panel pSelection;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnSelection;
		/// <summary>
		/// Both flags start false, so the first UpdateFieldPositions call in the constructor gives
		/// pSearchBy the full 292 width until bound values arrive.
		/// </summary>
		private bool selectionVisible;
		private bool textVisible;
		/// <summary>
		/// Supplied by the owner and called when focus leaves this row forward or backward.
		/// </summary>
		private readonly Action focusNext, focusPrevious;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchCriteriaControl));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
			this.btnSearchCriteria = new System.Windows.Forms.Button();
			this.lblSearchBy = new System.Windows.Forms.Label();
			this.lblCriteria2 = new System.Windows.Forms.Label();
			this.lblValue = new System.Windows.Forms.Label();
			this.pSearchBy = new System.Windows.Forms.Panel();
			this.pText = new System.Windows.Forms.Panel();
			this.pSelection = new System.Windows.Forms.Panel();
			this.btnSelection = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnDelete = new ImageButtonControl();
			this.imageButtonControl1 = new ImageButtonControl();
			((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
			this.pSearchBy.SuspendLayout();
			this.pText.SuspendLayout();
			this.pSelection.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "TextColor", true));
			this.textBox1.Name = "textBox1";
			this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.SearchCriteriaViewModel);
			// 
			// btnSearchCriteria
			// 
			resources.ApplyResources(this.btnSearchCriteria, "btnSearchCriteria");
			this.btnSearchCriteria.BackColor = System.Drawing.SystemColors.ControlLight;
			this.btnSearchCriteria.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "SearchByColor", true));
			this.btnSearchCriteria.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "SearchByText", true));
			this.btnSearchCriteria.Name = "btnSearchCriteria";
			this.btnSearchCriteria.Click += new System.EventHandler(this.OnExpandSearchByClick);
			// 
			// lblSearchBy
			// 
			resources.ApplyResources(this.lblSearchBy, "lblSearchBy");
			this.lblSearchBy.Name = "lblSearchBy";
			// 
			// lblCriteria2
			// 
			resources.ApplyResources(this.lblCriteria2, "lblCriteria2");
			this.lblCriteria2.Name = "lblCriteria2";
			// 
			// lblValue
			// 
			resources.ApplyResources(this.lblValue, "lblValue");
			this.lblValue.Name = "lblValue";
			// 
			// pSearchBy
			// 
			resources.ApplyResources(this.pSearchBy, "pSearchBy");
			this.pSearchBy.Controls.Add(this.btnSearchCriteria);
			this.pSearchBy.Controls.Add(this.lblSearchBy);
			this.pSearchBy.Name = "pSearchBy";
			// 
			// pText
			// 
			resources.ApplyResources(this.pText, "pText");
			this.pText.Controls.Add(this.textBox1);
			this.pText.Controls.Add(this.lblValue);
			this.pText.Name = "pText";
			// 
			// pSelection
			// 
			resources.ApplyResources(this.pSelection, "pSelection");
			this.pSelection.Controls.Add(this.btnSelection);
			this.pSelection.Controls.Add(this.lblCriteria2);
			this.pSelection.Name = "pSelection";
			// 
			// btnSelection
			// 
			resources.ApplyResources(this.btnSelection, "btnSelection");
			this.btnSelection.BackColor = System.Drawing.SystemColors.ControlLight;
			this.btnSelection.DataBindings.Add(new System.Windows.Forms.Binding("BackColor", this.bsDataContext, "SelectionColor", true));
			this.btnSelection.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsDataContext, "Selection", true));
			this.btnSelection.Name = "btnSelection";
			this.btnSelection.Click += new System.EventHandler(this.ExpandSelectionByClick);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.btnDelete);
			this.panel1.Name = "panel1";
			// 
			// btnDelete
			// 
			resources.ApplyResources(this.btnDelete, "btnDelete");
			this.btnDelete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDelete.BackgroundImage")));
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.PressedImage = ((System.Drawing.Image)(resources.GetObject("btnDelete.PressedImage")));
			this.btnDelete.Click += new System.EventHandler(this.OnDeleteClick);
			// 
			// imageButtonControl1
			// 
			resources.ApplyResources(this.imageButtonControl1, "imageButtonControl1");
			this.imageButtonControl1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("imageButtonControl1.BackgroundImage")));
			this.imageButtonControl1.Name = "imageButtonControl1";
			this.imageButtonControl1.PressedImage = ((System.Drawing.Image)(resources.GetObject("imageButtonControl1.PressedImage")));
			// 
			// SearchCriteriaControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.pSearchBy);
			this.Controls.Add(this.pSelection);
			this.Controls.Add(this.pText);
			this.Controls.Add(this.panel1);
			this.Name = "SearchCriteriaControl";
			((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
			this.pSearchBy.ResumeLayout(false);
			this.pText.ResumeLayout(false);
			this.pSelection.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchCriteriaControl"/> class
        /// </summary>
	    public SearchCriteriaControl(
	        Action focusNext, 
            Action focusPrevious, 
            Action<SearchCriteriaControl> receivedFocus)
		{
            this.focusNext = focusNext;
            this.focusPrevious = focusPrevious;

            InitializeComponent();
            // Mono binds the controls of a hidden panel only once they have a binding context.
            btnSelection.BindingContext = textBox1.BindingContext = BindingContext;

            UpdateFieldPositions();

		    lblSearchBy.Text = Resources.Search_By;
		    lblCriteria2.Text = Resources.Option;
		    lblValue.Text = Resources.Value;

		    // Each of the three fields reports this row to the owner whenever it receives focus.
		    btnSearchCriteria.GotFocus += (sender, e) => receivedFocus(this);
		    btnSelection.GotFocus += (sender, e) => receivedFocus(this);
		    
		    // Text Field requires special care to keep data-bound text sync'd with Text property.
		    textBox1.GotFocus += (sender, e) => receivedFocus(this);
		    Binding textBinding = new Binding("Text", bsDataContext, "Text", 
                true, DataSourceUpdateMode.OnPropertyChanged);
		    // WriteValue pushes the typed text into the view model before ValueTextChanged is
		    // raised, so its handlers run after the model already holds the new Text.
		    textBox1.TextChanged += (sender, e) =>
		    {
		        textBinding.WriteValue();
                Events.CallEvent(textChangeKey, this, EventArgs.Empty);
		    };
		    textBox1.DataBindings.Add(textBinding);
			
			// With DataSourceUpdateMode.Never these values flow only from the view model to the
			// control, where the setters relayout the panels.
			this.DataBindings.Add("SelectionVisible", bsDataContext, "SelectionVisible", true, DataSourceUpdateMode.Never);
			this.DataBindings.Add("TextVisible", bsDataContext, "TextVisible", true, DataSourceUpdateMode.Never);

		    // Forward move on '(': search-by goes to selection if visible, otherwise to text if
		    // visible, otherwise focusNext; selection goes to text or focusNext; text goes to
		    // focusNext. It returns false when none of the three fields has focus.
		    AddKeyHandler(KeyHandlerType.Character, () =>
		    {
		        bool result = false;
		        if (btnSearchCriteria.Focused)
		        {
		            if (pSelection.Visible)
		            {
		                btnSelection.Focus();
		            }
		            else if (pText.Visible)
		            {
		                textBox1.Focus();
		            }
		            else
		            {
		                this.focusNext();
		            }
		            result = true;
		        }
		        else if (btnSelection.Focused)
		        {
		            if (pText.Visible)
		            {
		                textBox1.Focus();
		            }
		            else
		            {
		                this.focusNext();
		            }
		            result = true;
		        }
		        else if (textBox1.Focused)
		        {
		            this.focusNext();
		            result = true;
		        }
		        return result;
		    }, '(');

		    // Backward move on '&': text goes to selection if visible, else search-by; selection
		    // goes to search-by; search-by calls focusPrevious.
		    AddKeyHandler(KeyHandlerType.Character, () =>
		    {
		        bool result = false;
		        if (btnSearchCriteria.Focused)
		        {
		            this.focusPrevious();
		            result = true;
		        }
		        else if (btnSelection.Focused)
		        {
		            btnSearchCriteria.Focus();
		            result = true;
		        }
		        else if (textBox1.Focused)
		        {
		            if (pSelection.Visible)
		            {
		                btnSelection.Focus();
		            }
		            else
		            {
		                btnSearchCriteria.Focus();
		            }
		            result = true;
		        }
		        return result;
		    }, '&');

			// 'd' or 'D' raises Delete only from the two buttons; in the text box the handler
			// returns false and leaves the key unhandled.
			AddKeyHandler(KeyHandlerType.Navigation, () =>
			{
			    bool result = false;
			    if (btnSearchCriteria.Focused || btnSelection.Focused)
			    {
			        Events.CallEvent(deleteKey, this, EventArgs.Empty);
			        result = true;
			    }
			    return result;
			}, 
                'd', 'D');

			// The delete key depends on the device: '%' when IsRanger3 is true, otherwise '='. It
			// raises Delete from any of the three fields.
			AddKeyHandler(KeyHandlerType.SilentBackspace, () =>
			{
			    bool result = false;
			    if (btnSearchCriteria.Focused || btnSelection.Focused || textBox1.Focused)
			    {
			        Events.CallEvent(deleteKey, this, EventArgs.Empty);
			        result = true;
			    }
			    return result;
			}, 
                SafeNativeMethods.IsRanger3() ? '%' : '=');
		}

		public object DataContext
		{
			set
			{
			    // The DataSource is replaced first so the bindings read the new object; only a
			    // SearchCriteriaViewModel receives the focus callbacks, and other values get none.
			    bsDataContext.DataSource = value;
			    var ctx = value as SearchCriteriaViewModel;
			    if (ctx != null)
			    {
			        ctx.SelectionFocus = () => btnSelection.Focus();
			        ctx.TextFocus = () => textBox1.Focus();
			    }
			}
		}

		/// <summary>
		/// Gets or sets the visibility of the selection control.
		/// </summary>
		public bool SelectionVisible
		{
			get { return this.selectionVisible; }
			set
			{
				// Repeated bound values skip the hide or show and the relayout.
				if (selectionVisible != value)
				{
					selectionVisible = value;
					this.pSelection.Visible = value;
					UpdateFieldPositions();
				}
			}
		}

		public bool TextFocused
		{
			get { return textBox1.Focused; }
		}

		/// <summary>
		/// Gets or sets the visibility of the text field control.
		/// </summary>
		public bool TextVisible
		{
			get { return this.textVisible; }
			set 
			{
				if (textVisible != value)
				{
					textVisible = value;
					this.pText.Visible= value;
					UpdateFieldPositions();
				}
			}
		}

	    public void ClearPressed()
        {
            // Clearing only acts while the text box has focus; setting Text fires TextChanged,
            // which writes the model and raises ValueTextChanged.
            if (this.textBox1.Focused)
            {
                this.textBox1.Text = String.Empty;
            }
        }

        private void ExpandSelectionByClick(object sender, EventArgs e)
		{
            Events.CallEvent(expandSelectionKey, this, EventArgs.Empty);
		}

		/// <summary>
		/// Focus the last field
		/// </summary>
		public void FocusLast()
		{
            // Picks the rightmost visible field, checking text, then selection, then the
            // always-present search-by button.
            if (pText.Visible)
            {
                textBox1.Focus();
            }
		    else if (pSelection.Visible)
		    {
		        btnSelection.Focus();
		    }
		    else
		    {
                btnSearchCriteria.Focus();
            }
		}
		/// <summary>
		/// Delete:  delete the current search criteria control.
		/// </summary>
		public event EventHandler Delete
		{
			add { Events.AddHandler(deleteKey, value); }
			remove { Events.RemoveHandler(deleteKey, value); }
		}

		/// <summary>
		/// Expand SearchBy:  expand the drop down on the "Search By" options
		/// </summary>
		public event EventHandler ExpandSearchBy
		{
			add { Events.AddHandler(expandSearchByKey, value); }
			remove { Events.RemoveHandler(expandSearchByKey, value); }
		}

	    /// <summary>
	    /// Expand Selector:  expand the drop down on the selector if it is visible 
	    /// </summary>
	    public event EventHandler ExpandSelection
	    {
	        add { Events.AddHandler(expandSelectionKey, value); }
	        remove { Events.RemoveHandler(expandSelectionKey, value); }
	    }

		/// <summary>
		/// Occurs when the value text has changed.
		/// </summary>
		public event EventHandler ValueTextChanged
		{
			add { Events.AddHandler(textChangeKey, value); }
			remove { Events.RemoveHandler(textChangeKey, value); }
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Focus given to the control itself is passed on to the search-by button; the base
			// handler is not called.
			btnSearchCriteria.Focus();
		}

	    private void OnDeleteClick(object sender, EventArgs e)
	    {
	        Events.CallEvent(deleteKey, this, EventArgs.Empty);
	    }

	    private void OnExpandSearchByClick(object sender, EventArgs e)
	    {
	        Events.CallEvent(expandSearchByKey, this, EventArgs.Empty);
	    }

	    private void UpdateFieldPositions()
		{
			// Fixed layouts: with both visible, search-by is 101 wide, selection sits at x 106
			// with width 100, and text sits at x 210 with width 84; with one visible, search-by is
			// 158 and that panel sits at x 166 with width 128. Hidden panels keep their previous
			// size and location.
			if(textVisible && selectionVisible)
			{
				pSearchBy.Width = 101;
				
				pSelection.Width = 100;
				pSelection.Location = new System.Drawing.Point(106, 1);

				pText.Width = 84;
				pText.Location = new System.Drawing.Point(210, 1);
			}
			else if(textVisible)
			{
				pSearchBy.Width = 158;
				
				pText.Width = 128;
				pText.Location = new System.Drawing.Point(166, 1);
			}
			else if(selectionVisible)
			{
				pSearchBy.Width = 158;

				pSelection.Width = 128;
				pSelection.Location = new System.Drawing.Point(166, 1);
			}
			else
			{
				pSearchBy.Width = 292;
			}
			// Runs after every layout change, once the pixel widths and locations above have been
			// set.
			ScaleControls();
		}
	}
}
