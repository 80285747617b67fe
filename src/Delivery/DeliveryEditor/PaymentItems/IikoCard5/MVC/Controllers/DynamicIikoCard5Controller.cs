/*
 * Keeps a delivery order in step with a loyalty service reached through a service facade, turning
 * each order update into discounts, combos, product suggestions and manual conditions on the edit
 * record. An update runs PerformUpdate, which calls GetLoyaltyResult (send the order, and
 * authorize the guest if needed) and then applies the result on the UI thread through
 * ProcessCheckinResult. Combo prices, referrer data and coupons are separate calls that go through
 * the same availability check. All service calls go through TryCallPos, which logs failures, shows
 * a dialog and may set the shared posAvailable flag to false. A timer pings the service until
 * Dispose is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Quarimex.Pos.Contracts.Data;
using Quarimex.Pos.Contracts.Data.Guests;
using log4net;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.Common.Helpers;
using System.Windows.Forms;
using Brarovo.UI.Common;
using Brarovo.UI.BraratroCard5;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5.MVC.Controllers
{
    internal sealed class DynamicIikoCard5Controller : IDisposable
    {
        /// <summary>
        /// Static, so every controller in the process shares it. It is set false by ReportPosError
        /// and set true only after a check-in result has been applied. While it is false, error
        /// dialogs are shown only for calls made with showAlways, so a run of failures produces a
        /// single dialog.
        /// </summary>
        private static bool posAvailable = true;
        private readonly BraratroCard5LogThrottleFilter log;
        private readonly BraratroCard51Settings iikoCard51Settings;
        private readonly PriceListsRepository priceListsRepository;
        private readonly BraratroCard5ServiceFacade serviceFacade;
        /// <summary>
        /// Guards the ping and Dispose against each other, so a ping never runs once the
        /// subscriptions have been disposed.
        /// </summary>
        private readonly object lockOnDispose = new object();

        /// <summary>
        /// isUpdating marks a running background update. needUpdate and needUpdateAuthData record
        /// requests that arrive meanwhile, so UpdateAsync can replay them once the update ends.
        /// </summary>
        private volatile bool isUpdating;
        private volatile bool needUpdate;
        private volatile bool needUpdateAuthData;

        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public DynamicIikoCard5Controller(BraratroCard5ServiceFacade serviceFacade, PriceListsRepository priceListsRepository)
        {
            this.serviceFacade = serviceFacade;
            this.priceListsRepository = priceListsRepository;
            this.iikoCard51Settings = BraratroCard51SettingsRepository.Instance.Singleton;
            this.log = BraratroCard5LogThrottleFilter.Instance;
            // The timer's first tick is immediate, then one every 60 seconds. Disposing
            // subscriptions stops it.
            this.subscriptions.Add(Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(60)).Subscribe(_ => OnPingTimerElapsed()));
        }

        public void Dispose()
        {
            lock (this.lockOnDispose)
            {
                this.subscriptions.Dispose();
            }
        }

        private void OnPingTimerElapsed()
        {
            lock (this.lockOnDispose)
            {
                // A tick that was already queued when Dispose ran can still arrive here, so it
                // checks again under the lock and skips the ping.
                if (this.subscriptions.IsDisposed)
                {
                    return;
                }

                this.serviceFacade.Ping(this.iikoCard51Settings);
            }
        }

        /// <summary>
        /// Returns the facade's availability flag. When it is false, the string overload of
        /// ReportPosError shows the unavailable message once and clears posAvailable.
        /// </summary>
        private bool VerifyPosAvailable()
        {
            if (this.serviceFacade.IsPosServerAvailable)
            {
                return true;
            }

            this.ReportPosError(Properties.Resources.POSServerUnavailable);

            return false;
        }

        /// <summary>
        /// Registers the customer as a guest and then authorizes by phone number. It silently does
        /// nothing for anonymous guests or when the phone or name is blank. If registration fails,
        /// authorization is not tried. The record is marked authorized only when the service
        /// returns user data.
        /// </summary>
        private void Authorize(DeliveryOrderEditRecord editRecord)
        {
            if (!this.VerifyPosAvailable())
            {
                return;
            }

            if (editRecord.IsAnonymousGuest)
            {
                return;
            }

            var phone = editRecord.CustomerPhone?.Value;
            if (string.IsNullOrWhiteSpace(phone) || string.IsNullOrWhiteSpace(editRecord.CustomerName))
            {
                return;
            }

            var request = new RegisterGuestRequest
            {
                Name = editRecord.CustomerName,
                Surname = editRecord.CustomerSurname,
                PhoneNumber = phone,
                ReferrerId = editRecord.ReferrerId
            };

            if (!TryCallPos(
                    () => this.serviceFacade.RegisterGuest(request, this.iikoCard51Settings),
                    string.Format(Properties.Resources.UnableToRegisterGuestInIikoCard5,
                        "iikoCard")))
            {
                return;
            }

            var authData = new BraratroCard51AuthorizationData {Credential = phone, SearchScope = BraratroCard51SearchScope.Phone};

            TryCallPos(() =>
            {
                var authResult = this.serviceFacade.Authorize(
                    new AuthorizeRequest(authData.ToApi(), editRecord.OrderId), iikoCard51Settings);
                if (authResult.UserData != null)
                {
                    editRecord.IsCustomerAuthorizedInBraratroCard5 = true;
                }
            });
        }

        /// <summary>
        /// Sends the order to the service and returns its loyalty result, or null when the service
        /// is unavailable or the final call fails. If the guest is not yet authorized or the auth
        /// data changed, the order is sent once first and the guest is authorized. It is then sent
        /// again so the returned result reflects the authorization.
        /// </summary>
        private LoyaltyResult GetLoyaltyResult(DeliveryOrderEditRecord editRecord, bool authDataChanged)
        {
            if (!this.VerifyPosAvailable())
            {
                return null;
            }

            var request = BraratroCard5RequestGenerator.CreateUpdateOrderRequest(editRecord, null);

            if (!editRecord.IsCustomerAuthorizedInBraratroCard5 || authDataChanged)
            {
                // This first send's result is discarded, and it shows no dialog unless
                // posAvailable is still true.
                TryCallPos(() => this.serviceFacade.UpdateOrder(request, this.iikoCard51Settings), out _, null, false, false);
                this.Authorize(editRecord);
            }

            TryCallPos(
                () => this.serviceFacade.UpdateOrder(request, this.iikoCard51Settings), out var result, showAlways: false,
                errorIsExpected: false);
            return result?.LoyaltyResult;
        }

        /// <summary>
        /// Coalesces updates so that at most one background update runs at a time. Calls made
        /// during a run only set needUpdate and OR in authDataChanged. The continuation then starts
        /// one more update with the record from the original call. Example: three calls during one
        /// run cause a single rerun, with authDataChanged true if any of the three passed true.
        /// </summary>
        public void UpdateAsync(DeliveryOrderEditRecord editRecord, bool authDataChanged = false)
        {
            if (!isUpdating)
            {
                // Takes over any auth change left pending by calls that arrived during the
                // previous run, and clears the pending flags before starting.
                authDataChanged |= needUpdateAuthData;
                needUpdate = false;
                needUpdateAuthData = false;
                isUpdating = true;

                Task.Factory
                    .StartNew(() => PerformUpdate(editRecord, authDataChanged))
                    .ContinueWith(_ =>
                    {
                        // Cleared before the needUpdate check, so the recursive UpdateAsync call
                        // passes the isUpdating test and starts a new task.
                        isUpdating = false;
                        if (needUpdate)
                        {
                            UpdateAsync(editRecord);
                        }
                    });
            }
            else
            {
                needUpdate = true;
                needUpdateAuthData |= authDataChanged;
            }
        }

        /// <summary>
        /// Runs on the caller's thread. It consumes a pending auth change but leaves isUpdating and
        /// needUpdate as they are, so a background update may run at the same time.
        /// </summary>
        public void UpdateSync(DeliveryOrderEditRecord editRecord, bool authDataChanged = false)
        {
            authDataChanged |= needUpdateAuthData;
            needUpdateAuthData = false;

            PerformUpdate(editRecord, authDataChanged);
        }

        /// <summary>
        /// On the UpdateAsync path this runs on a thread-pool thread. The service calls happen
        /// there, and only applying the result is marshalled to the main form's thread.
        /// </summary>
        private void PerformUpdate(DeliveryOrderEditRecord editRecord, bool authDataChanged = false)
        {
            if (!this.VerifyPosAvailable())
            {
                return;
            }

            TryCallPos(() =>
            {
                var loyaltyResult = this.GetLoyaltyResult(editRecord, authDataChanged);
                if (loyaltyResult != null)
                {
                    MainFormInstance.MainForm.InvokeIfNeeded(() => this.ProcessCheckinResult(editRecord, loyaltyResult));
                }
            });
        }
        
        /// <summary>
        /// Applies a loyalty result to the record. Discounts are applied first, then combos and
        /// each combo's program id; when two programs list the same combo, the later program wins.
        /// Finally suggestions and manual conditions are rebuilt. Reaching the end sets
        /// posAvailable back to true.
        /// </summary>
        private void ProcessCheckinResult(DeliveryOrderEditRecord editRecord, LoyaltyResult loyaltyResult)
        {
            this.ProcessDiscountOperations(editRecord, loyaltyResult);

            editRecord.ComboSpecifications.SetBulk(loyaltyResult.ProgramResults
                .SelectMany(pr => pr.Combos).ToArray());
            editRecord.ProgramIdByCombo.Clear();
            loyaltyResult.ProgramResults.ForEach(p => p.Combos.ForEach(c => editRecord.ProgramIdByCombo[c] = p.ProgramId));

            var productFilter = new DeliveryProductFilter(editRecord, null, null);
            // Gathers every product code the result refers to: upsale codes, free product codes,
            // and for each combo group product its own code followed by its forbidden modifier
            // codes. The HashSet removes duplicates before the product lookup.
            var treeProductNums = new HashSet<string>(
                loyaltyResult.ProgramResults.Aggregate(Enumerable.Empty<string>(),
                    (current, program) =>
                        current
                            .Concat(program.Upsales.SelectMany(u => u.ProductCodes))
                            .Concat(program.FreeProducts.SelectMany(fp => fp.ProductCodes))
                            .Concat(program.Combos.SelectMany(c => c.Groups).SelectMany(g => g.Products)
                                .SelectMany(p => p.ForbiddenModifiersCodes.StartWith(p.Code)))));
            var productsCache = this.CreateProductsCacheByNums(treeProductNums, productFilter);

            var suggestions = loyaltyResult.ProgramResults.Aggregate(Enumerable.Empty<DynamicSuggestion>(),
                (current, program) =>
                    current
                        .Concat(FillFreeProducts(program.FreeProducts, program.Name, productsCache))
                        .Concat(program.Upsales.SelectMany(u => GetSuggestion(u, editRecord, productsCache)))
                        .Concat(FillCombos(program.AvailableCombos, program.Combos, program.ProgramId, productsCache)))
                .Memoize();

            // Replaces the suggestions only when their set differs, so an unchanged result leaves
            // the collection and its bindings alone.
            if (!suggestions.ToHashSet().SetEquals(editRecord.Suggestions))
            {
                editRecord.Suggestions.SetBulk(suggestions);
            }

            var posManualConditions = loyaltyResult.ProgramResults
                .SelectMany(pr => pr.ManualConditions).Memoize();
            // Syncs manual conditions by Id. POS conditions missing locally are added, then local
            // ones the POS no longer returns are removed. Local entries with matching ids are kept
            // as they are and are not replaced.
            foreach (var posMc in posManualConditions)
            {
                if (editRecord.ManualConditions.All(localMc => posMc.Id != localMc.Id))
                {
                    editRecord.ManualConditions.Add(posMc);
                }
            }

            editRecord.ManualConditions.RemoveAll(localMc => posManualConditions.All(posMc => posMc.Id != localMc.Id));

            posAvailable = true;
        }

        /// <summary>
        /// Resolves product numbers to menu products. A left outer join against all non-deleted
        /// products pairs each number with a product, or with none. Numbers with no product, and
        /// products the filter rejects, are logged and dropped. Example: for nums {A, B}, with A
        /// present and matching and B absent, it logs one warning and returns [A]. If two products
        /// share num A, both are joined and Distinct keeps the first.
        /// </summary>
        private ReadOnlyCollection<Product> CreateProductsCacheByNums(ISet<string> uniqueNums, DeliveryProductFilter productFilter)
        {
            if (uniqueNums == null)
            {
                throw new ArgumentNullException(nameof(uniqueNums));
            }

            if (productFilter == null)
            {
                throw new ArgumentNullException(nameof(productFilter));
            }

            var uniqueNumsWithProducts =
                uniqueNums.LeftOuterJoin(EntityManager.INSTANCE.GetAllNotDeleted<Product>(), num => num, p => p.Num)
                    .ToList();
            uniqueNumsWithProducts
                .Where(p => !p.Second.HasValue)
                .ForEach(pair => this.log.Warn("Can't find product with num = " + pair.First + "."));
            var productsMatchingFilter = new List<Product>();
            uniqueNumsWithProducts
                .Where(p => p.Second.HasValue)
                .ForEach(pair => {
                    if (productFilter.IsMatch(pair.Second.Value))
                    {
                        productsMatchingFilter.Add(pair.Second.Value);
                    }
                    else
                    {
                        this.log.Warn($"Product with num = {pair.First}, id = {pair.Second.Value.Id}, name = {pair.Second.Value.Name} is not available for selection in menu. Product will be skipped.");
                    }
                });
            return productsMatchingFilter.Distinct(p => p.Num).ToList().AsReadOnly();
        }

        /// <summary>
        /// Both bulk wrappers are open while discounts are recomputed before and after
        /// CreateOrUpdateIikoCardDiscounts. If the resulting discounts are equal, bindings are not
        /// reset when the wrappers close. Otherwise sums are recalculated and the order is marked
        /// as having loyalty discounts applied.
        /// </summary>
        private void ProcessDiscountOperations(DeliveryOrderEditRecord editRecord, LoyaltyResult loyaltyResult)
        {
            using (var discountBulk = editRecord.DiscountItems.GetBulkWrapper())
            using (var itemRecordBulk = editRecord.ItemRecords.GetBulkWrapper())
            {
                var discountsBeforeCalculation = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(
                    editRecord,
                    editRecord.DiscountItems,
                    true);
                ServiceFactory.Instance.DiscountsService.CreateOrUpdateIikoCardDiscounts(editRecord.DiscountItems, loyaltyResult);
                var discountsAfterCalculation = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(
                    editRecord,
                    editRecord.DiscountItems,
                    true);
                if (discountsBeforeCalculation.SetEqual(discountsAfterCalculation))
                {
                    discountBulk.PreventResetBindings();
                    itemRecordBulk.PreventResetBindings();
                }
                else
                {
                    editRecord.RecalculateSums(true);
                    editRecord.IsBraratroCard5Applied = true;
                }
            }
        }

        /// <summary>
        /// Builds one gift suggestion for each cached menu product whose Num matches a free product
        /// code. With no sizes given, every available size is offered. Otherwise the available
        /// sizes are filtered to those whose local name matches a listed size, ignoring case, and a
        /// warning is logged if none match. A product with listed sizes but no scale schema gets no
        /// suggestion and no warning.
        /// </summary>
        private IEnumerable<DynamicSuggestion> FillFreeProducts(
            IEnumerable<FreeProductsGroup> freeProductsGroups,
            string marketingCampaignName,
            ReadOnlyCollection<Product> productsCache)
        {
            var suggestions = new List<GiftSuggestion>();
            foreach (var group in freeProductsGroups)
            {
                foreach (var product in group.Products)
                {
                    foreach (var menuProduct in productsCache.Where(p => product.Code == p.Num))
                    {
                        if (product.Sizes == null || product.Sizes.IsEmpty())
                        {
                            suggestions.Add(new GiftSuggestion(menuProduct, marketingCampaignName, menuProduct.ScaleOfProductOrModifierSchema.GetAvailableSizes(menuProduct.DisabledSizes)));
                        }
                        else if (menuProduct.ScaleOfProductOrModifierSchema != null)
                        {
                            var availableProductSizes = menuProduct.ScaleOfProductOrModifierSchema.GetAvailableSizes(menuProduct.DisabledSizes).Where(ps => product.Sizes.Any(s => s.Equals(ps.NameLocal, StringComparison.OrdinalIgnoreCase))).ToList();
                            if (availableProductSizes.IsEmpty())
                            {
                                this.log.Warn(
                                    string.Format(Properties.Resources.FreeProductUnavailableSize, product.Code,
                                        string.Join(", ", product.Sizes)));
                            }
                            else
                            {
                                suggestions.Add(new GiftSuggestion(menuProduct, marketingCampaignName, availableProductSizes));
                            }
                        }
                    }
                }
            }

            return suggestions.ToArray();
        }

        /// <summary>
        /// An upsale without product codes becomes a text-only advice. Otherwise there is one
        /// priced suggestion per cached product whose Num is listed, priced at the product's
        /// default size. The price lookup happens when the returned sequence is enumerated.
        /// </summary>
        private IEnumerable<DynamicSuggestion> GetSuggestion(Upsale upsale, DeliveryOrderEditRecord editRecord, ReadOnlyCollection<Product> productsCache)
        {
            if (upsale.ProductCodes.IsEmpty())
            {
                return new AdviceSuggestion(upsale.SuggestionText).AsSequence();
            }

            return productsCache
                .Where(p => upsale.ProductCodes.Contains(p.Num))
                .ToArray()
                .Select(p => new UpsaleProductSuggestion(p,
                    this.priceListsRepository.GetPrice(p, editRecord, p.DefaultSize, false), upsale.SuggestionText));
        }

        private IEnumerable<DynamicSuggestion> FillCombos(
            IEnumerable<AvailableCombo> suggestedCombos,
            IEnumerable<ComboSpecification> combos,
            Guid programId,
            ReadOnlyCollection<Product> productsCache)
        {
            // Pairs each offered combo with the specification whose SourceActionId equals its
            // SpecificationId. First throws when no specification matches. Only edit models that
            // report IsCorrect become suggestions.
            return suggestedCombos.Select(sc => new ComboEditModel(combos.First(c => c.SourceActionId == sc.SpecificationId), programId, productsCache, sc.OrderItemIds))
                    .Where(c => c.IsCorrect)
                    .Select(BaseComboSuggestion.CreateSuggestion);
        }

        /// <summary>
        /// Returns 0 both when the service is unavailable and when the call fails, so a caller sees
        /// the same value as a zero price. The request includes the record and all its children
        /// that have a product.
        /// </summary>
        public decimal GetComboProductPrice(Guid comboSourceActionId, ComboSpecification.ComboGroup comboGroup,
            OrderItemRecordBase record, IEnumerable<AppliedDiscountItem> appliedDiscounts)
        {
            if (!this.VerifyPosAvailable())
            {
                return 0m;
            }

            var request = BraratroCard5RequestGenerator.CreateGetComboProductPriceRequest(comboSourceActionId, comboGroup,
                record.GetItemWithAllChildren().Where(i => i.Product != null),
                appliedDiscounts);
            return this.TryCallPos(() => this.serviceFacade.GetComboProductPrice(request, this.iikoCard51Settings), out var price, showAlways: false)
                ? price
                : 0m;
        }

        /// <summary>
        /// Fails with a dialog when the customer has no phone. Service errors are shown even while
        /// posAvailable is false, because showAlways is true. result stays null on any failure.
        /// </summary>
        public bool TryGetReferrerInfo(DeliveryOrderEditRecord editRecord, out CustomerReferrerInfo result)
        {
            result = null;
            if (editRecord.CustomerPhone == null)
            {
                ShowErrorOnMainForm(Properties.Resources.ReferrerRequiresCustomerPhoneToBeSet);
                return false;
            }

            if (!this.VerifyPosAvailable())
            {
                return false;
            }

            var authData = new BraratroCard51AuthorizationData
            {
                Credential = editRecord.CustomerPhone.PhoneNumber,
                SearchScope = BraratroCard51SearchScope.Phone
            };

            return TryCallPos(() => this.serviceFacade.GetReferrerInfo(authData.ToApi(), this.iikoCard51Settings).FromApi(), out result,
                showAlways: true);
        }

        /// <summary>
        /// Sets or removes the customer's referrer and returns the service's answer, or null on
        /// failure. Deleting sends a null referrer list. Otherwise the list holds a phone entry, an
        /// email entry, or both, each adding its own line to the error text. Example: with both
        /// given, errorText is a newline, the phone message, a newline and the email message.
        /// </summary>
        public CustomerReferrerInfo SetReferrer(DeliveryOrderEditRecord editRecord, string referrerPhone,
            string referrerEmail, bool deleteReferrer)
        {
            if (!this.VerifyPosAvailable())
            {
                return null;
            }

            var authData = new BraratroCard51AuthorizationData
            {
                Credential = editRecord.CustomerPhone?.PhoneNumber,
                SearchScope = BraratroCard51SearchScope.Phone
            };
            IList<BraratroCard51AuthorizationData> referrerAuthData;
            string errorText;
            if (deleteReferrer)
            {
                referrerAuthData = null;
                errorText = Properties.Resources.RemoveReferrerFailed;
            }
            else
            {
                referrerAuthData = new List<BraratroCard51AuthorizationData>();
                // Stays an empty string when neither phone nor email is given. Since it is not
                // null, a service exception is still reported through the combined error format.
                errorText = string.Empty;
                if (!referrerPhone.IsNullOrWhiteSpace())
                {
                    referrerAuthData.Add(new BraratroCard51AuthorizationData
                    {
                        Credential = referrerPhone,
                        SearchScope = BraratroCard51SearchScope.Phone
                    });
                    errorText = $"{errorText}{Environment.NewLine}{string.Format(Properties.Resources.SetReferrerByPhoneFailed, referrerPhone)}";
                }

                if (!referrerEmail.IsNullOrWhiteSpace())
                {
                    referrerAuthData.Add(new BraratroCard51AuthorizationData
                    {
                        Credential = referrerEmail,
                        SearchScope = BraratroCard51SearchScope.Email
                    });
                    errorText = $"{errorText}{Environment.NewLine}{string.Format(Properties.Resources.SetReferrerByEmailFailed, referrerEmail)}";
                }
            }

            TryCallPos(() => this.serviceFacade.SetReferrer(new SetReferrerRequest(authData.ToApi(), referrerAuthData?.Select(r => r.ToApi()).ToArray()), this.iikoCard51Settings).FromApi(), out var result, errorText, showAlways: false);
            return result;
        }

        /// <summary>
        /// The availability check runs on the caller's thread. The request is built and sent on a
        /// thread-pool task whose result is null on failure.
        /// </summary>
        public Task<CalculateComboPriceResult> GetComboPrice(Guid comboSourceActionId,
            Dictionary<Guid, OrderItemParentProductRecord> comboContent, IEnumerable<AppliedDiscountItem> appliedDiscounts)
        {
            if (!this.VerifyPosAvailable())
            {
                return Task.FromResult<CalculateComboPriceResult>(null);
            }

            return Task.Factory.StartNew(() =>
            {
                var request = BraratroCard5RequestGenerator.CreateGetComboPriceRequest(comboSourceActionId,
                    comboContent.ToDictionary(cg => cg.Key,
                        cg => cg.Value.GetItemWithAllChildren().Where(i => i.Product != null)),
                    appliedDiscounts);
                return this.TryCallPos(() => this.serviceFacade.GetComboPrice(request, this.iikoCard51Settings),
                    out var result, showAlways: false)
                    ? result
                    : null;
            });
        }

        public void BindCouponToOrder(DeliveryOrderEditRecord editDelivery, string couponNumber)
        {
            // Checks the shared flag too, so once the service has been marked unavailable, coupons
            // are refused with the generic message before any call is made.
            if (!posAvailable || !this.VerifyPosAvailable())
            {
                ShowErrorOnMainForm();
                return;
            }

            var oldValue = editDelivery.BraratroCard5Coupon;
            // The coupon is set on the record before the request is built, because the request is
            // generated from the record. It is restored to the old value if the service rejects
            // it.
            editDelivery.BraratroCard5Coupon = couponNumber;
            var request = BraratroCard5RequestGenerator.CreateUpdateOrderRequest(editDelivery, null);

            var errorTextForCheckinResult = string.Format(Properties.Resources.CouponInvalidFormat, editDelivery.BraratroCard5Coupon);

            var couponWasUpdated = TryCallPos(
                    () => this.serviceFacade.UpdateOrder(request, this.iikoCard51Settings), out _,
                    errorText: errorTextForCheckinResult, showAlways: true, errorIsExpected: true);

            if (!couponWasUpdated)
            {
                editDelivery.BraratroCard5Coupon = oldValue;
            }
        }

        /// <summary>
        /// Always logs. A dialog is shown only on the first failure since the last success, or when
        /// showAlways is set. Unexpected errors mark the service unavailable for every controller.
        /// </summary>
        private void ReportPosError(Exception e, string errorText = null, bool showAlways = false, bool errorIsExpected =false)
        {
            this.log.Error(e.Message, e);
            if (posAvailable || showAlways)
            {
                ShowErrorOnMainForm(errorText);
            }
            if (!errorIsExpected)
            {
                posAvailable = false;
            }
        }
        
        /// <summary>
        /// Used for the unavailable state rather than for exceptions. It logs a warning, shows the
        /// message only while posAvailable is true, and always clears the flag.
        /// </summary>
        private void ReportPosError(string errorText)
        {
            this.log.Warn(errorText);
            if (posAvailable)
            {
                ShowErrorOnMainForm(errorText);
            }

            posAvailable = false;
        }

        /// <summary>
        /// A null text falls back to the generic unavailable message. The dialog is raised on the
        /// main form's thread through InvokeAction, so callers on background threads can use it.
        /// </summary>
        private static void ShowErrorOnMainForm(string errorText = null)
        {
            MainFormInstance.MainForm.InvokeAction(() =>
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, errorText ?? Properties.Resources.POSServerUnavailable));
        }
        
        /// <summary>
        /// Runs one service call and reports success, catching every exception. With a service
        /// exception and a supplied errorText, the dialog combines the text with the exception
        /// message. Without errorText it passes null, which leads to the generic message. Other
        /// exceptions pass errorText unchanged. On failure, result is the default of T.
        /// </summary>
        private bool TryCallPos<T>(Func<T> func, out T result, string errorText = null, bool showAlways = false, bool errorIsExpected = false)
        {
            try
            {
                result = func();
                return true;
            }
            catch (BraratroCard5Exception ex)
            {
                ReportPosError(ex, errorText != null ? string.Format(Properties.Resources.IikoCard5ErrorMessageFormat, errorText, ex.Message) : null, showAlways, errorIsExpected);
                result = default(T);
                return false;
            }
            catch (Exception ex)
            {
                ReportPosError(ex, errorText, showAlways, errorIsExpected);
                result = default(T);
                return false;
            }
        }

        /// <summary>
        /// Adapts an Action to the generic overload by returning a dummy true. errorIsExpected is
        /// always false here, so any failure through this path marks the service unavailable.
        /// </summary>
        private bool TryCallPos(Action func, string errorText = null, bool showAlways = false)
        {
            return TryCallPos(() => { func(); return true; }, out _, errorText, showAlways);
        }
    }
}
