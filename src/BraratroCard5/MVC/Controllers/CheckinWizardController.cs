/*
 * Drives a two-step check-in wizard over one shared CheckinWizardModel: an authorization step that
 * calls the service's Authorize, and a payment step that fetches applicable campaigns and payment
 * limits. The controller keeps an index into a fixed step array and moves it only to active steps.
 * Each move also writes the step kind into the model, so the model's validation follows the
 * visible step. Init must run before Back or Forward, and steps report failures through a Crashed
 * event that the controller turns into its crashed flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;
using Quarimex.Pos.Contracts.Data;
using log4net;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.BraratroCard5;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers
{
    internal sealed class CheckinWizardController
    {
        private readonly CheckinWizardModel model;
        private readonly BraratroCard5ServiceFacade serviceFacade;
        private readonly StepBase[] steps;
        /// <summary>
        /// Set only by Start, which refuses a second call.
        /// </summary>
        private bool started;
        /// <summary>
        /// Set by OnStepCrashed or by a failed Skip and never cleared here, so once it is true
        /// every later scan stops right after the Init of its first step.
        /// </summary>
        private bool crashed;
        /// <summary>
        /// When true, a step crash is shown to the user as an error message; otherwise it only sets
        /// crashed.
        /// </summary>
        private readonly bool interactive;
        /// <summary>
        /// Stays -1 until Init finds an active step; CurrentStep indexes the array with it, so
        /// reading CurrentStep before then throws IndexOutOfRangeException.
        /// </summary>
        private int currentStepIndex = -1;

        public IList<StepBase> Steps
        {
            get
            {
                return steps.AsReadOnly<StepBase>();
            }
        }

        public int CurrentStepIndex
        {
            get
            {
                return currentStepIndex;
            }
        }

        private StepBase CurrentStep
        {
            get
            {
                return steps[currentStepIndex];
            }
            // Accepts only an active step from this controller's own array. Setting the step that
            // is already current does nothing; otherwise the index moves and model.CurrentStep is
            // updated, which switches the properties the model's validation checks.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (!value.IsActive)
                {
                    throw new ArgumentException("Current step must be active.", "value");
                }
                var valueIndex = steps.IndexOf(value);
                if (valueIndex == -1)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                if (valueIndex == currentStepIndex)
                {
                    return;
                }
                currentStepIndex = valueIndex;
                model.CurrentStep = value.Step;
            }
        }

        /// <summary>
        /// Guards against attaching a handler to every step twice; while it is true, further
        /// Subscribe calls do nothing until Unsubscribe.
        /// </summary>
        private bool Subscribed { get; set; }

        internal CheckinWizardController(CheckinWizardModel model, BraratroCard5ServiceFacade serviceFacade, bool interactive)
        {
            this.model = model;
            this.serviceFacade = serviceFacade;
            this.interactive = interactive;
            crashed = false;
            Subscribed = false;
            // Steps are built once, authorization then payment, and Back and Forward choose their
            // candidates by position in this array.
            steps = GetSteps();
        }

        public bool Init()
        {
            // The handler is attached only for the scan below, so a Crashed event raised during a
            // step's Init sets crashed; finally detaches it even if a step throws.
            Subscribe(OnStepCrashed);
            bool result;
            try
            {
                // Example: authorization's Init always leaves it inactive, so its Skip runs
                // Complete and authorizes; if that succeeds, the payment step's Init fetches
                // limits, and that step is returned when its maximum is above zero or, for an
                // existing payment, when the stored sum is positive.
                var firstActiveStep = GetFirstActiveStepOrDefault(steps);
                if (firstActiveStep != null)
                {
                    // The search has already skipped each step before the first active one and
                    // marked the wizard crashed if one of them could not be skipped.
                    if (crashed)
                    {
                        result = false;
                    }
                    else
                    {
                        CurrentStep = firstActiveStep;
                        result = true;
                    }
                }
                else
                {
                    // With no active step, the search has skipped every step (or stopped at one
                    // that crashed), and Init reports false because there is nothing to show.
                    result = false;
                }
            }
            finally
            {
                Unsubscribe(OnStepCrashed);
            }
            return result;
        }

        /// <summary>
        /// Walks the steps in the given order. Each step is initialized, the walk ends on a crash,
        /// an active step is returned, and an inactive one must be skipped successfully or the
        /// wizard is marked crashed. Returns null when nothing active was found.
        /// </summary>
        private StepBase GetFirstActiveStepOrDefault(IEnumerable<StepBase> possibleSteps)
        {
            foreach (var possibleStep in possibleSteps)
            {
                // Init runs before IsActive is read because steps compute their activity there.
                possibleStep.Init();
                if (crashed)
                {
                    break;
                }

                if (possibleStep.IsActive)
                {
                    return possibleStep;
                }

                if (!possibleStep.Skip())
                {
                    crashed = true;
                    break;
                }
            }
            return null;
        }

        public void OnStepCrashed(object sender, CheckinWizardCrashEventArgs e)
        {
            if (interactive)
            {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, e.Error);
            }
            crashed = true;
        }

        public void Start()
        {
            if (started)
            {
                throw new InvalidOperationException("Wizard is already started.");
            }
            started = true;
        }

        public void Subscribe(EventHandler<CheckinWizardCrashEventArgs> stepCrashedHandler)
        {
            if (!Subscribed)
            {
                Subscribed = true;
                Steps.ForEach((step) => step.Crashed += stepCrashedHandler);
            }
        }

        public void Unsubscribe(EventHandler<CheckinWizardCrashEventArgs> stepCrashedHandler)
        {
            if (Subscribed)
            {
                Steps.ForEach((step) => step.Crashed -= stepCrashedHandler);
                Subscribed = false;
            }
        }

        private StepBase[] GetSteps()
        {
            return new StepBase[] {
                new StepAuthorization(model, serviceFacade),
                new StepPayment(model, serviceFacade),
            };
        }

        public bool Back()
        {
            // Takes the steps before the current one, nearest first. Example: with Payment current
            // the list holds only Authorization, which is initialized again and, being inactive,
            // skipped by running its Complete again; nothing active is found, so Payment stays
            // current.
            var stepsToGoBackTo = steps.TakeWhile(step => step != CurrentStep).Reverse().ToList();
            var newStep = GetFirstActiveStepOrDefault(stepsToGoBackTo);
            if(newStep != null)
            {
                CurrentStep = newStep;
            }
            return true;
        }

        public bool Forward()
        {
            // Forward stops here when the current step rejects its data, leaving the index
            // unchanged.
            if (!CurrentStep.Complete())
            {
                return false;
            }
            // Only steps after the current one are scanned, and each is initialized again; from
            // Payment the list is empty.
            var stepsToGoForward = steps.SkipWhile(step => step != CurrentStep).Skip(1).ToList();
            var newStep = GetFirstActiveStepOrDefault(stepsToGoForward);
            if (newStep != null)
            {
                CurrentStep = newStep;
            }
            else
            {
                // Reached when the scan returns null, either because no later step is active or
                // because it stopped on a crash; the model is then marked completed.
                model.Complete();
            }
            return true;
        }

        #region StepAuthorization

        private sealed class StepAuthorization : StepBase
        {
            public StepAuthorization(CheckinWizardModel model, BraratroCard5ServiceFacade serviceFacade)
                : base(model, serviceFacade)
            {
            }

            public override CheckinWizardStep Step
            {
                get
                {
                    return CheckinWizardStep.Authorization;
                }
            }

            public override void Init()
            {
                // Authorization never becomes the active step, so the scans pass it through Skip,
                // which runs Complete below.
                IsActive = false;
            }

            public override bool Complete()
            {
                // A false result from the model's validation ends the step before any service
                // call.
                if (!Model.ValidateDataWithProcessing())
                {
                    return false;
                }

                var authData = new BraratroCard51AuthorizationData
                {
                    Credential = Model.AuthorizationInfo.AuthorizationCode,
                    SearchScope = Model.AuthorizationInfo.AuthorizationType
                };
                Log.InfoFormat("Checkin: delivery {0} ({1}).", Model.EditRecord.DeliveryNumber ?? "<empty>", Model.EditRecord.DeliveryId);

                try
                {
                    // The credential and scope are converted to the API form and sent with the
                    // order id. A BraratroCard5Exception is logged, shown and turned into false,
                    // leaving Model.AuthData unchanged.
                    ServiceFacade.Authorize(new AuthorizeRequest(authData.ToApi(), Model.EditRecord.OrderId),
                        Model.BraratroCard51Settings);
                }
                catch (BraratroCard5Exception exception)
                {
                    Log.Error(exception.Message, exception);
                    GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, exception.Message);
                    return false;
                }

                // AuthData is stored only after the service accepted it. StepPayment.Complete
                // passes it to InitializedPayment, whose constructor throws on null, so a positive
                // payment needs a successful authorization first.
                Model.AuthData = authData;
                Log.InfoFormat("Checkin succeeded: delivery {0} ({1}).", Model.EditRecord.DeliveryNumber ?? "<empty>", Model.EditRecord.DeliveryId);
                return true;
            }
        }

        #endregion StepAuthorization

        #region StepBase

        internal abstract class StepBase
        {
            /// <summary>
            /// Created on first use by Log, one logger for each concrete step type.
            /// </summary>
            private ILog log;

            public event EventHandler<CheckinWizardCrashEventArgs> Crashed;

            public abstract CheckinWizardStep Step { get; }

            public abstract void Init();

            /// <summary>
            /// False after construction; each subclass sets it in Init.
            /// </summary>
            public bool IsActive { get; protected set; }

            private readonly CheckinWizardModel model;

            private readonly BraratroCard5ServiceFacade serviceFacade;

            protected StepBase(CheckinWizardModel model, BraratroCard5ServiceFacade serviceFacade)
            {
                if (model == null)
                {
                    throw new ArgumentNullException("model");
                }
                if (serviceFacade == null)
                {
                    throw new ArgumentNullException("serviceFacade");
                }
                this.model = model;
                this.serviceFacade = serviceFacade;
                IsActive = false;
            }
            internal CheckinWizardModel Model
            {
                get
                {
                    return model;
                }
            }
            internal BraratroCard5ServiceFacade ServiceFacade
            {
                get
                {
                    return serviceFacade;
                }
            }
            protected ILog Log
            {
                get
                {
                    return log ?? (log = LogFactory.Instance.GetLogger(GetType()));
                }
            }

            protected void OnCrashed(string error)
            {
                // Copying the event to a local first makes the null check and the call use the
                // same delegate.
                var handler = Crashed;
                if (handler != null)
                {
                    handler(this, new CheckinWizardCrashEventArgs(error));
                }
            }

            public virtual bool Complete()
            {
                return true;
            }

            /// <summary>
            /// By default, skipping a step runs its completion logic, so a skipped step still has
            /// its effects and can fail the scan.
            /// </summary>
            public virtual bool Skip()
            {
                return Complete();
            }
        }

        #endregion StepBase

        #region StepPayment

        internal sealed class StepPayment : StepBase
        {
            public StepPayment(CheckinWizardModel model, BraratroCard5ServiceFacade serviceFacade)
                : base(model, serviceFacade)
            {
            }

            public override CheckinWizardStep Step
            {
                get
                {
                    return CheckinWizardStep.Payment;
                }
            }

            public override void Init()
            {
                // Only the campaigns applicable to the model's base payment type are sent, by id,
                // together with the order data.
                var getPaymentsRequest = BraratroCard5RequestGenerator.CreateGetPaymentsRequest(
                    Model.EditRecord,
                    Model.BraratroCard51Settings.ApplicableMarketingCampaigns(Model.BasePaymentType).Select(mc => mc.Id).ToArray());

                CheckinResult getPaymentsResponse;
                try
                {
                    getPaymentsResponse = ServiceFacade.GetPayments(getPaymentsRequest,
                        BraratroCard51SettingsRepository.Instance.Singleton);
                }
                catch (BraratroCard5Exception exception)
                {
                    Log.Error(exception.Message, exception);
                    // On a service error, IsActive keeps its previous value (false after
                    // construction), the campaign infos stay unchanged and Initialized is not
                    // raised. Crashed is not raised either, so the scan goes on to Skip.
                    return;
                }

                // The campaign infos must be stored before the two updates below, because both
                // read them.
                Model.ApplicableMarketingCampaignInfos = getPaymentsResponse.ApplicableMarketingCampaignInfos;
                Model.UpdateMaxPaymentSum();
                Model.UpdateMaxBonusesSum();
                // A new payment is active only with a positive maximum; an existing one is also
                // active when its stored sum is positive.
                IsActive = (Model.IsNewPaymentItemProperties
                    ? (CalculateIsActiveForNewPayment(Model))
                    : (CalculateIsActiveForExistingPayment(Model)));

                StepPaymentInitialized stepPaymentInitialized = Initialized;
                if (stepPaymentInitialized != null)
                {
                    // Subscribers receive the maximum just assigned by UpdateMaxPaymentSum and the
                    // bonus maximum, which is null when no wallet qualifies.
                    stepPaymentInitialized(Model.MaxPaymentSum.Value, Model.MaxBonusesSum);
                }
            }

            /// <summary>
            /// With force or for a new payment, the sum is set to the maximum (0 when unknown); an
            /// existing sum is only lowered. Example: stored 500 with maximum 300 gives 300, while
            /// stored 200 stays 200.
            /// </summary>
            public void SetMaxAvailableCustomerPaymentSize(bool force)
            {
                if (force || Model.IsNewPaymentItemProperties)
                {
                    Model.CustomerPaymentSum = Model.MaxPaymentSum.GetValueOrDefault();
                }
                else
                {
                    Model.CustomerPaymentSum = Math.Min(Model.CustomerPaymentSum, Model.MaxPaymentSum.GetValueOrDefault());
                }
            }

            public override bool Complete()
            {
                var ok = true;
                // Without campaign infos, because the service call failed or Init never ran, the
                // step succeeds without creating a payment.
                if (Model.ApplicableMarketingCampaignInfos == null)
                {
                    return ok;
                }
                var customerPaymentSum = Model.CustomerPaymentSum;

                // The checks below apply only to an active step; an inactive step, as reached
                // through Skip, goes straight to clamping.
                if (IsActive)
                {
                    // An existing payment cannot be edited down to zero, while a new payment at
                    // zero simply creates no payment.
                    if (customerPaymentSum == 0m && !Model.IsNewPaymentItemProperties)
                    {
                        GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
                            Properties.Resources.CheckinWizardCanNotEditPaymentSumToZero);
                        return false;
                    }
                    else if (customerPaymentSum > Model.MaxPaymentSum.GetValueOrDefault() && Model.MaxPaymentSum.HasValue)
                    {
                        GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
                            Properties.Resources.CheckinWizardMaxPaymentSumExceeded);
                        return false;
                    }
                }
                // Example: an inactive step with sum 500 and maximum 0 ends with 0, so no payment
                // is created.
                customerPaymentSum = Math.Min(Model.MaxPaymentSum.Value, customerPaymentSum);

                if (customerPaymentSum > 0)
                {
                    // InitializedPayment rejects a non-positive sum and null authorization data,
                    // so only positive sums reach it, together with the AuthData stored by the
                    // authorization step.
                    Model.InitializedPayment = new InitializedPayment(Model.RealPaymentType, customerPaymentSum, Model.AuthData);
                }
                return ok;
            }

            internal event StepPaymentInitialized Initialized;

            private static bool CalculateIsActiveForNewPayment(CheckinWizardModel model)
            {
                decimal? maxPaymentSum = model.MaxPaymentSum;
                return maxPaymentSum.GetValueOrDefault() > 0 && maxPaymentSum.HasValue;
            }

            /// <summary>
            /// Example: an existing payment of 200 with a maximum of 0 is still active, so Complete
            /// shows the maximum-exceeded error instead of clamping it to zero.
            /// </summary>
            private static bool CalculateIsActiveForExistingPayment(CheckinWizardModel model)
            {
                return model.CustomerPaymentSum > 0 || CalculateIsActiveForNewPayment(model);
            }
        }
        #endregion StepPayment

        /// <summary>
        /// Signature of the Initialized event: the maximum payment and the optional bonus maximum.
        /// </summary>
        internal delegate void StepPaymentInitialized(decimal maxPaymentSize, decimal? bonusesSum);
    }
}
