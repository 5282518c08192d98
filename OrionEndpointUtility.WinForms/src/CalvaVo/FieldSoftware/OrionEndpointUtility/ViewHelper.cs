/*
 * Helpers for WinForms views: one rebinds a ComboBox to a new list through a BindingSource while
 * keeping its SelectedValue binding, and two are handlers that callers attach to a Binding's
 * conversion step or to a control's KeyPress.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility {
	public static class ViewHelper {
		/// <summary>
		/// Takes off any SelectedValue binding and clears both data sources before the new members
		/// and list are set, then adds the same Binding object back so it is attached to the new
		/// list.
		/// </summary>
		public static void LoadDataSource(this ComboBox comboBox, BindingSource bindingSource, object dataSource, string displayMember, string valueMember) {
			Binding binding = comboBox.DataBindings["SelectedValue"];
			if (binding != null) 
				comboBox.DataBindings.Remove(binding);
			if (comboBox.DataSource != null) 
				comboBox.DataSource = null;

			comboBox.DisplayMember = displayMember;
			comboBox.ValueMember = valueMember;

			if (bindingSource.DataSource != null) 
				bindingSource.DataSource = null;

			bindingSource.DataSource = dataSource;
			comboBox.DataSource = bindingSource;

			if (binding != null)
				comboBox.DataBindings.Add(binding);
		}

		public static void LoadFieldItemDataSource(this ComboBox comboBox, BindingSource bindingSource, object dataSource) {
			comboBox.LoadDataSource(bindingSource, dataSource, "DisplayName", "Value");
		}

		/// <summary>
		/// An empty text becomes null, so a blank field gives null instead of an empty string; any
		/// other value passes through unchanged.
		/// </summary>
		public static void AllowNullable(object sender, ConvertEventArgs e) {
			if (e.Value.ToString().Length == 0) {
				e.Value = null;
				return;
			}
		}

		/// <summary>
		/// Control keys and the culture's minus sign and decimal separator are let through; any
		/// other key that is not a digit is marked handled, which stops the character from being
		/// typed.
		/// </summary>
		public static void OnlyAllowDigits(object sender, KeyPressEventArgs e) {
			if (!Char.IsControl(e.KeyChar)) {
				if (!NumberFormatInfo.CurrentInfo.NegativeSign.Equals(e.KeyChar.ToString()))
					if (!NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(e.KeyChar.ToString()))
						e.Handled = !Char.IsDigit(e.KeyChar);
			}
		}
	}
}
