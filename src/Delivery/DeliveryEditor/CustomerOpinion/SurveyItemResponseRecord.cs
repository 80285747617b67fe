using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.CustomerOpinion
{
	/// <summary>
	/// Row holding one survey question and its answer.
	/// </summary>
	public class SurveyItemResponseRecord
	{
		/// <summary>
		/// Конструктор из ответа на учет
		/// </summary>
		/// <param name="surveyItemResponse">Ответ на учет</param>
		public SurveyItemResponseRecord(SurveyItemResponse surveyItemResponse)
		{
			SurveyItem = surveyItemResponse.SurveyItem;
			Question = surveyItemResponse.SurveyItem.Question.Local;
			Like = surveyItemResponse.Like;
		}

		/// <summary>
		/// Конструктор из учета
		/// </summary>
		/// <param name="surveyItem">Учет</param>
		public SurveyItemResponseRecord(SurveyItem surveyItem)
		{
			SurveyItem = surveyItem;
			Question = surveyItem.Question.Local;
			// No answer recorded yet.
			Like = null;
		}

		/// <summary>
		/// Учет анкеты покупателя
		/// </summary>
		public SurveyItem SurveyItem { get; set; }

		/// <summary>
		/// Текст вопроса анкеты покупателя
		/// </summary>
		public string Question { get; set; }

		/// <summary>
		/// Ответ, положительный или отрицательный
		/// </summary>
		public bool? Like { get; set; }
	}
}
