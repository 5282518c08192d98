/*
 * Pairs a title with an action to run when the menu item is chosen; Description always starts as
 * the same fixed text, and Execute does nothing when the action is null.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model {
	using System;

	public class MenuItemViewModel {
		private Action action;

		public MenuItemViewModel(Action action, string title) {
			this.action = action;
			this.Title = title;
			this.Description = "A short description describing details of action.";
		}

		public string Description { get; set; }
		public string Title { get; set; }

		public void Execute() {
			if (this.action != null)
				this.action();
		}
	}
}
