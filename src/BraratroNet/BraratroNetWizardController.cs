/*
 * Drives the braratroNet payment wizard through a fixed order of steps: authorization, free
 * products, discounts, then payment. Reaching a step first runs its Init, which sets IsActive; an
 * inactive step is passed over by calling Skip, which by default completes it. A step reports
 * failure through its Crashed event, which shows the error and sets the crashed flag; Init listens
 * for this event only while it searches. Forward completes the current step before looking ahead,
 * and when no active step remains the model is marked completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.IikoNet;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    /// Ведёт шаги визарда braratroNet по порядку, пропуская неактивные; ошибка шага (Crashed) останавливает визард.
    /// </summary>
    internal sealed class BraratroNetWizardController
    {
        private readonly BraratroNetWizardModel model;
        /// <summary>
        /// Array order drives both the backward and the forward search.
        /// </summary>
        private readonly StepBase[] steps;
        private bool started;
        /// <summary>
        /// Only ever set to true, never cleared. After a crash, every search stops right after the
        /// first candidate's Init.
        /// </summary>
        private bool crashed;
        /// <summary>
        /// Prevents the handler from being attached twice, which would show each error twice.
        /// </summary>
        private bool subscribed;
        /// <summary>
        /// Stays -1 until Init finds an active step. Reading CurrentStep before then throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int currentStepIndex = -1;

        internal BraratroNetWizardController(BraratroNetWizardModel model)
        {
            if (model == null) { throw new ArgumentNullException(nameof(model)); }
            this.model = model;
            steps = new StepBase[]
            {
                new StepAuthorization(model),
                new StepFreeProducts(model),
                new StepDiscounts(model),
                new StepPayment(model),
            };
        }

        public IList<StepBase> Steps => Array.AsReadOnly(steps);

        public int CurrentStepIndex => currentStepIndex;

        private StepBase CurrentStep
        {
            get { return steps[currentStepIndex]; }
            set
            {
                // Also pushes the step kind to the model, which raises its change notification for
                // CurrentStep.
                currentStepIndex = Array.IndexOf(steps, value);
                model.CurrentStep = value.Step;
            }
        }

        /// <summary>
        /// Переходит к первому активному шагу, пропуская (завершая) неактивные перед ним; false, если показывать нечего.
        /// </summary>
        public bool Init()
        {
            // Listens only for this search. For example, a service failure in the payment step's
            // Init raises Crashed here, and the handler shows the error and sets crashed.
            Subscribe(OnStepCrashed);
            try
            {
                var firstActiveStep = GetFirstActiveStepOrDefault(steps);
                if (firstActiveStep == null || crashed)
                {
                    return false;
                }
                CurrentStep = firstActiveStep;
                return true;
            }
            finally
            {
                // The finally detaches the handler even when a step's Init throws something other
                // than the service exception.
                Unsubscribe(OnStepCrashed);
            }
        }

        /// <summary>
        /// Runs Init on each candidate in order and returns the first active one, skipping the
        /// inactive ones along the way. Example: with no gifts and no discounts, Forward from
        /// authorization runs Init on free products (inactive, Skip true), then discounts (the
        /// same), then payment, which is returned if its maximum is above zero. A crash or a failed
        /// Skip gives null.
        /// </summary>
        private StepBase GetFirstActiveStepOrDefault(IEnumerable<StepBase> possibleSteps)
        {
            foreach (var possibleStep in possibleSteps)
            {
                possibleStep.Init();
                if (crashed)
                {
                    break;
                }
                if (possibleStep.IsActive)
                {
                    return possibleStep;
                }
                // Неактивный шаг, который не удалось пропустить, останавливает поиск.
                if (!possibleStep.Skip())
                {
                    crashed = true;
                    break;
                }
            }
            return null;
        }

        public void OnStepCrashed(object sender, BraratroNetWizardCrashEventArgs e)
        {
            // Shows the step's error; the flag then stops the search in progress.
            GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, e.Error);
            crashed = true;
        }

        /// <summary>
        /// Only sets the started flag, and a second call throws. Init and the navigation methods do
        /// not check this flag.
        /// </summary>
        public void Start()
        {
            if (started)
            {
                throw new InvalidOperationException("Wizard is already started.");
            }
            started = true;
        }

        public void Subscribe(EventHandler<BraratroNetWizardCrashEventArgs> stepCrashedHandler)
        {
            if (!subscribed)
            {
                subscribed = true;
                Steps.ForEach(step => step.Crashed += stepCrashedHandler);
            }
        }

        public void Unsubscribe(EventHandler<BraratroNetWizardCrashEventArgs> stepCrashedHandler)
        {
            if (subscribed)
            {
                Steps.ForEach(step => step.Crashed -= stepCrashedHandler);
                subscribed = false;
            }
        }

        public bool Back()
        {
            // Searches backward from the step before the current one, nearest first. From payment
            // with discounts inactive, it runs Init on discounts, Skips it and lands on free
            // products or authorization. If nothing is found the current step stays, and the
            // result is true either way.
            var newStep = GetFirstActiveStepOrDefault(steps.TakeWhile(step => step != CurrentStep).Reverse().ToList());
            if (newStep != null)
            {
                CurrentStep = newStep;
            }
            return true;
        }

        /// <summary>
        /// Завершает текущий шаг и переходит к следующему активному; если такого нет, визард завершён.
        /// </summary>
        public bool Forward()
        {
            // A step must be completed before leaving it. False keeps the wizard here, for example
            // on an empty code or a sum that is too large.
            if (!CurrentStep.Complete())
            {
                return false;
            }
            var newStep = GetFirstActiveStepOrDefault(steps.SkipWhile(step => step != CurrentStep).Skip(1).ToList());
            if (newStep != null)
            {
                CurrentStep = newStep;
            }
            else
            {
                // No active step ahead means the wizard is finished. The current step stays as it
                // was.
                model.Complete();
            }
            return true;
        }

        #region StepBase

        /// <summary>
        /// Base for the wizard steps. Init decides IsActive, Complete validates and applies the
        /// step's result, and Skip is what happens when the step is passed over.
        /// </summary>
        internal abstract class StepBase
        {
            private ILog log;

            protected StepBase(BraratroNetWizardModel model)
            {
                Model = model;
            }

            public event EventHandler<BraratroNetWizardCrashEventArgs> Crashed;

            public abstract BraratroNetWizardStep Step { get; }

            public bool IsActive { get; protected set; }

            internal BraratroNetWizardModel Model { get; }

            protected static BraratroNetOperationsService Service => BraratroNetOperationsService.Instance;

            /// <summary>
            /// The logger is created on first use, for the concrete step type.
            /// </summary>
            protected ILog Log => log ?? (log = LogFactory.Instance.GetLogger(GetType()));

            public abstract void Init();

            protected void OnCrashed(string error)
            {
                Crashed?.Invoke(this, new BraratroNetWizardCrashEventArgs(error));
            }

            /// <summary>
            /// Показывает ошибку сервиса; false, чтобы остаться на шаге.
            /// </summary>
            protected bool ShowError(IikoNetException exception)
            {
                Log.Error(exception.Message, exception);
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, exception.Message);
                return false;
            }

            public virtual bool Complete()
            {
                return true;
            }

            public virtual bool Skip()
            {
                return Complete();
            }
        }

        #endregion StepBase

        #region Steps

        private sealed class StepAuthorization : StepBase
        {
            public StepAuthorization(BraratroNetWizardModel model) : base(model) { }

            public override BraratroNetWizardStep Step => BraratroNetWizardStep.Authorization;

            public override void Init()
            {
                // Always active, so the search never goes past authorization.
                IsActive = true;
            }

            /// <summary>
            /// Авторизует гостя и получает скидки и подарки акций для заказа.
            /// </summary>
            public override bool Complete()
            {
                var authorizationInfo = Model.CustomerAuthorizationInfo;
                // A blank or whitespace code is rejected before any service call.
                if (string.IsNullOrWhiteSpace(authorizationInfo.AuthorizationCode))
                {
                    GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Resources.AuthorizationCodeIsEmpty);
                    return false;
                }
                var externalId = authorizationInfo.GetAuthorizationCode();
                try
                {
                    // Two service calls in order: authorization fills the customer payment info,
                    // then the discount request built from the order fills gifts and discounts. If
                    // either call throws, the error is shown and the wizard stays on this step; a
                    // failure in the second call leaves the first call's update in place.
                    authorizationInfo.UpdateCustomerPaymentInfo(Service.AuthorizeCustomer(Model.BasePaymentType, externalId, Model.ExternalIdType));
                    Model.ApplyCampaigns(Service.GetDiscount(Model.BasePaymentType, externalId, Model.ExternalIdType,
                        Model.EditRecord.ToBraratroNetRequestInfo(Model.RealPaymentType)));
                }
                catch (IikoNetException exception)
                {
                    return ShowError(exception);
                }
                return true;
            }
        }

        private sealed class StepFreeProducts : StepBase
        {
            public StepFreeProducts(BraratroNetWizardModel model) : base(model) { }

            public override BraratroNetWizardStep Step => BraratroNetWizardStep.MarketingCampaignFreeProducts;

            public override void Init()
            {
                // Active only when authorization returned gifts that were found among the
                // products.
                IsActive = Model.FreeProducts.Count > 0;
            }
        }

        private sealed class StepDiscounts : StepBase
        {
            public StepDiscounts(BraratroNetWizardModel model) : base(model) { }

            public override BraratroNetWizardStep Step => BraratroNetWizardStep.MarketingCampaignDiscounts;

            public override void Init()
            {
                // Active only when authorization returned discount campaigns.
                IsActive = Model.Discounts.Count > 0;
            }
        }

        internal sealed class StepPayment : StepBase
        {
            public StepPayment(BraratroNetWizardModel model) : base(model) { }

            public override BraratroNetWizardStep Step => BraratroNetWizardStep.Payment;

            /// <summary>
            /// Запрашивает у сервиса максимальную сумму оплаты; шаг активен, если она больше нуля.
            /// </summary>
            public override void Init()
            {
                try
                {
                    // Asks for the maximum, using the part of the order left after campaign
                    // discounts and the sum entered so far.
                    Model.MaxPaymentSum = Service.AssertMaximumPaymentSumForUser(Model.OrderSumAvailableToBraratroNet, Model.CustomerPaymentSum,
                        Model.CustomerAuthorizationInfo.GetAuthorizationCode(), Model.ExternalIdType, Model.BasePaymentType).MaxPaymentSum;
                }
                catch (IikoNetException exception)
                {
                    Log.Error(exception.Message, exception);
                    // On failure, IsActive keeps its previous value and the entered sum is not
                    // reset.
                    OnCrashed(exception.Message);
                    return;
                }
                // For example, a maximum of 0 makes the step inactive. Skip then runs Complete,
                // which records a payment carrying only the discount.
                IsActive = Model.MaxPaymentSum > 0;
                // The entered sum starts at the maximum, so the guest pays as much as allowed
                // unless staff lower it.
                SetMaxAvailableCustomerPaymentSize();
            }

            public void SetMaxAvailableCustomerPaymentSize()
            {
                // A null maximum gives 0.
                Model.CustomerPaymentSum = Model.MaxPaymentSum.GetValueOrDefault();
            }

            /// <summary>
            /// Сумма больше максимальной не принимается; оплата несёт скидку акций и выбранную сумму.
            /// </summary>
            public override bool Complete()
            {
                // Only an active step checks the limit.
                if (IsActive && Model.CustomerPaymentSum > Model.MaxPaymentSum.GetValueOrDefault())
                {
                    GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Resources.CheckinWizardMaxPaymentSumExceeded);
                    return false;
                }
                // The Min also clamps an inactive step. Example: discount 100 and maximum 250.
                // Entering 300 fails the check above, while entering 200 gives paymentSum 200, so
                // the properties receive 100 and 300.
                var paymentSum = Math.Min(Model.CustomerPaymentSum, Model.MaxPaymentSum.GetValueOrDefault());
                Model.PaymentItemProperties = new BraratroNetPaymentItemProperties(Model.CustomerAuthorizationInfo.CustomerCardNumber,
                    Model.ExternalIdType, Model.CustomerAuthorizationInfo.GetAuthorizationCode(), Model.TotalDiscount,
                    Model.TotalDiscount + paymentSum, false, false);
                return true;
            }
        }

        #endregion Steps
    }
}
