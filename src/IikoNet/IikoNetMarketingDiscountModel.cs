using System;
using Brarovo.Framework.Common.Currency;
using iikoNet.Service.Contracts.Front.Data.DiscountMarketingCampaign;

namespace Brarovo.Plugin.Delivery.IikoNet
{
    /// <summary>
    /// Модель данных маркетинговой акции.
    /// </summary>
    internal sealed class IikoNetMarketingDiscountModel
    {
        /// <summary>
        /// Fields are set once in the constructor; the model does not change after it is built.
        /// </summary>
        private readonly string name;
        private readonly decimal totalDiscount;
        private readonly string billComment;

        /// <summary>
        /// Возвращает название акции.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Возвращает итоговую скидку.
        /// </summary>
        public decimal TotalDiscount
        {
            get { return totalDiscount; }
        }

        /// <summary>
        /// Возвращает суммарную скидку в виде текста.
        /// </summary>
        public string TotalDiscountText
        {
            // The text is built on each read from the stored rounded value, so it needs no
            // separate field.
            get { return totalDiscount.MoneyToString(); }
        }

        /// <summary>
        /// Возвращает комментарий к чеку.
        /// </summary>
        public string BillComment
        {
            get { return billComment; }
        }

        /// <summary>
        /// Инициализирует модель данных маркетинговой акции по данным из iikoNet.
        /// </summary>
        /// <param name="dc">Данные об акции из iikoNet.</param>
        public IikoNetMarketingDiscountModel(DiscountMarketingCampaign dc)
        {
            // Fail at construction so the read-only fields are never left half filled.
            if (dc == null)
            {
                throw new ArgumentNullException("dc");
            }

            name = dc.Name;
            // The discount is stored already rounded to the currency's smallest amount, so
            // TotalDiscount and TotalDiscountText always agree with each other.
            totalDiscount = dc.TotalDiscount.CurrencySpecificMoneyRound(false);
            billComment = dc.BillComment;
        }
    }
}
