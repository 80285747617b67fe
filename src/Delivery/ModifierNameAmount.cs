namespace Brarovo.Plugin.Delivery.Delivery
{
	/// <summary>
	/// Данные о названии модификатора и количестве, в котором он встречается в блюде
	/// </summary>
	internal sealed class ModifierNameAmount
	{
		/// <summary>
		/// Name paired with how many times that modifier occurs in the dish.
		/// </summary>
		private readonly string modifierName;
		private readonly decimal amount;

		public ModifierNameAmount(string modifierName, decimal amount)
		{
			this.modifierName = modifierName;
			this.amount = amount;
		}

		public string ModifierName
		{
			get { return modifierName; }
		}

		/// <summary>
		/// Количество
		/// </summary>
		public decimal Amount
		{
			get { return amount; }
		}
	}
}
