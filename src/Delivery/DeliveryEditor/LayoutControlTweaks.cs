/*
 * Two DevExpress control subclasses that post base event handling through BeginInvoke, so it runs
 * later from the UI thread's message queue instead of inside the triggering call.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraLayout;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor
{
	internal class BrarovoLayoutControl : LayoutControl
	{
		/// <summary>
		/// Fixes underline prefix rendering bug: http://www.devexpress.com/Support/Center/Question/Details/Q556815
		/// </summary>
		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			// BeginInvoke needs a window handle; before one exists, cue handling runs immediately
			// instead.
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(
					() =>
					{
						((ILayoutControl)this).OnChangeUICues();
						base.OnChangeUICues(e);
					}));
			}
			else
			{
				((ILayoutControl)this).OnChangeUICues();
				base.OnChangeUICues(e);
			}
		}
	}

	/// <summary>
	/// Provides two fixes for DevExpress contols:
	/// http://www.devexpress.com/Support/Center/Question/Details/Q557984
	/// http://www.devexpress.com/Support/Center/Question/Details/Q557986
	/// </summary>
	public class DeepChildrenHierarchyGroupControl : GroupControl
	{
		/// <summary>
		/// Holds components owned by this control; they are disposed together with it.
		/// </summary>
		private IContainer components;

		public DeepChildrenHierarchyGroupControl()
		{
			InitializeComponent();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Size changes are handled only once a handle exists; without one, the base handler is
			// not called at all.
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(() =>
				{
					base.OnSizeChanged(e);
				}));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
