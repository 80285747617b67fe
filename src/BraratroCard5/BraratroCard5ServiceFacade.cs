/*
 * Sends requests to the POS server through one shared facade. Each public method wraps a single
 * service call in Call, which checks the settings, gets a channel, runs the call under an optional
 * Accept-Language scope and closes the channel. Any failure aborts the channel and is rethrown as
 * BraratroCard5Exception, so callers handle one exception type. Init sets the response language
 * for later calls. The channel factory is created lazily on the first call and kept afterwards.
 * Ping records availability instead of throwing.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.Server;
using log4net;
using Quarimex.Pos.Contracts;
using Quarimex.Pos.Contracts.Data;
using Quarimex.Pos.Contracts.Data.Guests;

namespace Brarovo.Plugin.Delivery.BraratroCard5
{
    /// <summary>
    /// Обращения к POS-серверу braratroCard 5. Каждый вызов открывает канал, вызывает сервер и закрывает канал;
    /// отказы сервера и ошибки связи приходят как <see cref="BraratroCard5Exception"/>.
    /// </summary>
    internal sealed class BraratroCard5ServiceFacade
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BraratroCard5ServiceFacade));
        /// <summary>
        /// The single instance through which Init and every call go, so the language and the
        /// channel factory are shared across the process.
        /// </summary>
        private static readonly BraratroCard5ServiceFacade instance = new BraratroCard5ServiceFacade();

        /// <summary>
        /// Guards the lazy creation of channelFactory when several threads make their first call at
        /// the same time.
        /// </summary>
        private readonly object channelFactorySync = new object();
        /// <summary>
        /// Created with the address from the settings of the first call that needs a real channel,
        /// then kept. Later calls still pass their own address to GetNewServiceChannel.
        /// </summary>
        private BraratroCard5ChannelFactory channelFactory;
        /// <summary>
        /// Null or empty means no Accept-Language header is sent.
        /// </summary>
        private string language;

        public static BraratroCard5ServiceFacade Instance => instance;

        /// <summary>
        /// Задаёт язык, на котором сервер отвечает (двухбуквенный код языка интерфейса).
        /// </summary>
        public static void Init(string language)
        {
            // Affects only calls made after this one. An empty value turns the header off.
            instance.language = language;
        }

        /// <summary>
        /// Ответил ли сервер на последний Ping; до первого Ping сервер считается доступным.
        /// </summary>
        public bool IsPosServerAvailable { get; private set; } = true;

        public void Ping(BraratroCard51Settings settings)
        {
            // Called by a timer, so a failure is only remembered and logged.
            try
            {
                // Returns a dummy true only because Call needs a result type. RegisterGuest does
                // the same.
                Call<IQuarimexPosConfigurationService, bool>(settings, s => { s.Ping(); return true; });
                IsPosServerAvailable = true;
            }
            catch (BraratroCard5Exception e)
            {
                Log.Warn(e.Message, e);
                // Call turns every failure into BraratroCard5Exception, including the
                // missing-settings case, so this single catch covers all of them.
                IsPosServerAvailable = false;
            }
        }

        public CheckinResult Authorize(AuthorizeRequest request, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, CheckinResult>(settings, s => s.Authorize(request));
        }

        public void RegisterGuest(RegisterGuestRequest request, BraratroCard51Settings settings)
        {
            Call<IQuarimexService, bool>(settings, s => { s.RegisterGuest(request); return true; });
        }

        public CheckinResult UpdateOrder(UpdateOrderRequest request, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, CheckinResult>(settings, s => s.UpdateOrder(request));
        }

        public CheckinResult GetPayments(GetPaymentsRequest request, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, CheckinResult>(settings, s => s.GetPayments(request));
        }

        public decimal GetComboProductPrice(GetComboProductPriceRequest request, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, decimal>(settings, s => s.GetComboProductPrice(request));
        }

        public CalculateComboPriceResult GetComboPrice(GetComboPriceRequest request, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, CalculateComboPriceResult>(settings, s => s.GetComboPrice(request));
        }

        public ReferrerInfo GetReferrerInfo(AuthData guestAuthData, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, ReferrerInfo>(settings, s => s.GetReferrerInfo(guestAuthData));
        }

        public ReferrerInfo SetReferrer(SetReferrerRequest request, BraratroCard51Settings settings)
        {
            return Call<IQuarimexService, ReferrerInfo>(settings, s => s.SetReferrer(request));
        }

        /// <summary>
        /// Runs one service operation on a fresh channel. Null settings mean data exchange with the
        /// POS server is disabled, and the call fails before any channel is created.
        /// </summary>
        private TResult Call<TService, TResult>(BraratroCard51Settings settings, Func<TService, TResult> call)
            where TService : class
        {
            if (settings == null)
            {
                throw new BraratroCard5Exception(Resources.IikoCard5DataExchangeWithPosDisabled);
            }

            // Declared outside the try so the catch blocks can abort a channel that was already
            // opened. If CreateChannel itself failed, it stays null and the null-conditional Abort
            // does nothing.
            TService service = null;
            try
            {
                service = CreateChannel<TService>(settings.PosServerAddress);
                TResult result;
                // The language scope wraps only the call, so the header goes on this operation's
                // outgoing message. Disposing the scope restores the previous context. A null
                // scope is allowed by using.
                using (UseServerLanguage(service))
                {
                    result = call(service);
                }
                (service as ICommunicationObject)?.Close();
                // Close runs after the result is taken. A failing Close falls into the catch
                // blocks below, so the caller gets an exception instead of the result.
                return result;
            }
            catch (FaultException e)
            {
                (service as ICommunicationObject)?.Abort();
                // This catch comes before CommunicationException because FaultException derives
                // from it. That order lets a server fault keep its own text instead of the
                // connection-failed template.
                throw new BraratroCard5Exception(GetFaultText(e), e);
            }
            catch (TimeoutException e)
            {
                (service as ICommunicationObject)?.Abort();
                // A timeout is reported with a fixed message, not the exception text.
                throw new BraratroCard5Exception(Resources.IikoCard5ServiceTimeoutError, e);
            }
            catch (CommunicationException e)
            {
                (service as ICommunicationObject)?.Abort();
                // Other WCF communication failures have their message put into the template.
                throw new BraratroCard5Exception(string.Format(Resources.IikoCard5ConnectionFailedErrorTemplate, e.Message), e);
            }
            catch (Exception e)
            {
                (service as ICommunicationObject)?.Abort();
                // Everything else becomes the unknown-error message, including exceptions thrown
                // by the delegate itself. The original exception stays as the inner exception.
                throw new BraratroCard5Exception(Resources.IikoCard5UnknownExceptionError, e);
            }
        }

        /// <summary>
        /// Prefers an in-process service from LoyaltyPosServer.Connect. A WCF channel is built only
        /// when Connect returns null.
        /// </summary>
        private TService CreateChannel<TService>(string settingsAddress) where TService : class
        {
            // The loyalty server stand-in answers in process at its own address on this machine.
            var configAddress = BraratroCard5Configuration.Instance.PosServerAddress;
            // A non-empty configured address wins over the settings address. For example, with the
            // configured address empty and settings address X, Connect receives X.
            var inProcessService = LoyaltyPosServer.Connect<TService>(string.IsNullOrEmpty(configAddress) ? settingsAddress : configAddress);
            if (inProcessService != null)
            {
                return inProcessService;
            }

            lock (channelFactorySync)
            {
                if (channelFactory == null)
                {
                    channelFactory = new BraratroCard5ChannelFactory(settingsAddress);
                }
            }
            return channelFactory.GetNewServiceChannel<TService>(settingsAddress);
        }

        /// <summary>
        /// Returns an OperationContextScope when a language is set and the service is an
        /// IContextChannel, otherwise null. Any other service gets no header.
        /// </summary>
        private IDisposable UseServerLanguage(object service)
        {
            var channel = service as IContextChannel;
            if (channel == null || string.IsNullOrEmpty(language))
            {
                return null;
            }

            var scope = new OperationContextScope(channel);
            var httpRequest = new HttpRequestMessageProperty();
            httpRequest.Headers[HttpRequestHeader.AcceptLanguage] = language;
            // OperationContext.Current now belongs to the new scope, so the HTTP property is
            // attached to messages on this channel while the scope lives. It replaces any earlier
            // property with the same name.
            OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequest;
            return scope;
        }

        private static string GetFaultText(FaultException fault)
        {
            // Code can be null, hence the null-conditional. Only CardNotFound is mapped to a
            // localized text; any other fault keeps the server's message.
            switch (fault.Code?.Name)
            {
                case "CardNotFound":
                    return Resources.IikoCard5FaultReasonCardNotFound;
                default:
                    return fault.Message;
            }
        }
    }
}
