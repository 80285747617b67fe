/*
 * Holds the problem flag and problem text that DeliveryProblemForm edits, and raises a change
 * notification whenever either is set.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.UI.Common;
using Brarovo.UI.Common.EditRecords;
#pragma warning disable 618

namespace Brarovo.Plugin.Delivery
{
	public sealed class DeliveryProblemModel : EditRecord
	{
		private string problem;
		private bool hasProblem;

		public bool CanEditProblem { get; set; }

		public bool HasProblem
		{
			get { return hasProblem; }
			set
			{
				hasProblem = value;
				Changed("HasProblem");
			}
		}

		public string Problem
		{
			get { return problem; }
			set
			{
				problem = value;
				Changed("Problem");
			}
		}

		/// <summary>
		/// Only Problem is checked: null or empty text passes, 1000 characters pass, and 1001
		/// characters give a critical error.
		/// </summary>
		public override void GetPropertyError(string propertyName, ErrorInfo info)
		{
			if ("Problem" == propertyName && !string.IsNullOrEmpty(problem) && problem.Length > 1000)
			{
				info.ErrorType = ErrorType.Critical;
				info.ErrorText = Properties.Resources.ProblemLengthShouldBeLessThan1000;
			}
		}
	}
}
