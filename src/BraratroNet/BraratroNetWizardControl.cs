using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Brarovo.Common;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    /// Визард работы с braratroNet.
    /// </summary>
    public sealed class BraratroNetWizardControl : XtraForm
    {
        /// <summary>
        /// Модель шага визарда на котором страница расположена.
        /// </summary>
        private readonly BraratroNetWizardModel model;

        /// <summary>
        /// Контроллер визарда.
        /// </summary>
        private readonly BraratroNetWizardController controller;

        /// <summary>
        /// Страницы текущей конфигурации.
        /// </summary>
        private readonly List<WizardPage> wizardPages = new List<WizardPage>();

        /// <summary>
        /// Текущая страница визарда.
        /// </summary>
        private WizardPage visiblePage;

        private IContainer components;
        public SimpleButton buttonBack;
        private SimpleButton buttonCancel;
        private PanelControl panelControl;
        public SimpleButton buttonNext;

        /// <summary>
        /// Конструктор диалога.
        /// </summary>
        /// <param name="model">Модель шага визарда.</param>
        /// <param name="controller">Контроллер визарда.</param>
        internal BraratroNetWizardControl(BraratroNetWizardModel model, BraratroNetWizardController controller)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }
            this.model = model;
            this.controller = controller;
            // Owning the dialog by the main form keeps it above that window.
            Owner = MainFormInstance.MainForm;
            InitializeComponent();
            // The form subscribes to step failures before any step can run. Dispose removes the
            // handler so the controller does not keep a reference to a disposed form.
            controller.Subscribe(OnStepCrashed);

            CreatePages();
        }

        /// <summary>
        /// <see cref="Form.Dispose"/>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This must match the subscription made in the constructor.
                controller.Unsubscribe(OnStepCrashed);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Создает страницы визарда.
        /// </summary>
        private void CreatePages()
        {
            foreach (var step in controller.Steps)
            {
                // One page is created per controller step, in step order. That keeps wizardPages
                // indexable by CurrentStepIndex.
                var wizardPage = WizardPageFactory.CreateStepPage(model, step);
                AddPage(wizardPage);
            }
        }

        /// <summary>
        /// Добавляет страницу в визард в конец списка.
        /// </summary>
        /// <param name="page">Добавляемая страница.</param>
        private void AddPage(WizardPage page)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            wizardPages.Add(page);
        }

        /// <summary>
        /// Завершает работу визарда по кнопке Готово.
        /// </summary>
        private void Complete()
        {
            // Finishing while still on the initial page means no campaign step became active. The
            // cashier is told so before the dialog closes with OK.
            if (model.CurrentStep == BraratroNetWizardStep.InitialPage)
            {
                // Если ни одна акция не активна, то нам больше нечего делать.
                // Во-первых, чтобы не открывать окно выбора оплаты снова и снова,
                // а во-вторых чтобы не сетить вносимую сумму, и не пробивать чек не по акции.
                GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Properties.Resources.BraratroNetWizardClosedBecauseNoCampaignsAreActiveFormat, model.RealPaymentType.Name));
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Обработка ошибки при выполнении шага малого визарда.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Параметры события.</param>
        private void OnStepCrashed(object sender, BraratroNetWizardCrashEventArgs e)
        {
            // The controller handles the failure first, so its handling runs before the dialog
            // closes.
            controller.OnStepCrashed(sender, e);
            // Setting DialogResult closes the modal form with Cancel. The FormClosing check only
            // prompts on UserClosing, so a failed step closes without asking for confirmation.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Сообщение о подтверждении отмены команды визарда.
        /// </summary>
        /// <returns>True, если команда была подтверждена.</returns>
        private static bool Cancel()
        {
            return GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm,
                Properties.Resources.BraratroNetWizardCancelConfirm) == DialogResult.Yes;
        }

        /// <summary>
        /// Обработка сценария смены страницы.
        /// </summary>
        private void PageChanged()
        {
            // Back is enabled only when some active step lies between index 1 and the current one;
            // index 0 is never a target. Example: at index 3, steps 1 and 2 are checked, and if
            // both are inactive Back stays disabled.
            buttonBack.Enabled = controller.CurrentStepIndex > 1 && controller.Steps.Skip(1).Take(controller.CurrentStepIndex - 1).Any(step => step.IsActive);
            buttonBack.Visible = wizardPages.Count > 1;
            buttonNext.Enabled = true;
            // The label switches to "finish" on the last page, where index equals Count - 1. With
            // 4 pages that is index 3.
            buttonNext.Text = controller.CurrentStepIndex == wizardPages.Count - 1 ?
                Properties.Resources.BraratroNetWizardCompleteText : Properties.Resources.BraratroNetWizardForwardText;
            if (visiblePage != null)
            {
                // Earlier pages stay parented to the panel but hidden, so only one page is visible
                // at a time.
                visiblePage.Visible = false;
            }
            // This assumes the controller index is always within the page list. Pages are built
            // one per controller step in the same order, so the index maps directly to a page.
            visiblePage = wizardPages[controller.CurrentStepIndex];
            visiblePage.Dock = DockStyle.Fill;
            visiblePage.Parent = panelControl;
            visiblePage.Visible = true;
            visiblePage.Focus();
            // The window caption follows the current page's title.
            Text = visiblePage.GetPageTitle();
        }

        /// <summary>
        /// Обработка клика кнопки Вперед/Готово.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры.</param>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (controller.Forward())
            {
                // Forward can move past the last step. The model then reports completion and the
                // dialog closes instead of showing a page.
                if (!model.Completed)
                {
                    PageChanged();
                }
                else
                {
                    Complete();
                }
            }
        }

        /// <summary>
        /// Обработка клика кнопки Назад.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры.</param>
        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (controller.Back())
            {
                PageChanged();
            }
        }

        /// <summary>
        /// Обработка клика кнопки Отмена.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры.</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (Cancel())
            {
                // Confirmation was already given here, so this close proceeds.
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Обработка события закрытия окна визарда.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры.</param>
        private void WizardControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close the user starts, such as the title-bar close, asks for confirmation.
            // Closing by setting DialogResult from the buttons or from a step failure does not ask
            // again.
            if (e.CloseReason == CloseReason.UserClosing && !Cancel())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Обработка события показа окна.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры.</param>
        private void WizardControl_Shown(object sender, EventArgs e)
        {
            if (VsHelper.IsDesigntime)
            {
                return;
            }

            // The controller starts only once the form is shown, so the first PageChanged reads a
            // valid current step index. In the designer this is skipped.
            controller.Start();
            PageChanged();
        }

        /// <summary>
        /// Создает и размещает элементы управления формы.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(BraratroNetWizardControl));
            buttonCancel = new SimpleButton();
            buttonNext = new SimpleButton();
            buttonBack = new SimpleButton();
            panelControl = new PanelControl();
            ((ISupportInitialize)panelControl).BeginInit();
            SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Click += buttonCancel_Click;
            // 
            // buttonNext
            // 
            resources.ApplyResources(buttonNext, "buttonNext");
            buttonNext.Name = "buttonNext";
            buttonNext.Click += buttonNext_Click;
            // 
            // buttonBack
            // 
            resources.ApplyResources(buttonBack, "buttonBack");
            buttonBack.Name = "buttonBack";
            buttonBack.Click += buttonBack_Click;
            // 
            // panelControl
            // 
            resources.ApplyResources(panelControl, "panelControl");
            panelControl.BorderStyle = BorderStyles.NoBorder;
            panelControl.Name = "panelControl";
            // 
            // BraratroNetWizardControl
            // 
            AcceptButton = buttonNext;
            resources.ApplyResources(this, "$this");
            Controls.Add(panelControl);
            Controls.Add(buttonNext);
            Controls.Add(buttonCancel);
            Controls.Add(buttonBack);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BraratroNetWizardControl";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += WizardControl_FormClosing;
            Shown += WizardControl_Shown;
            ((ISupportInitialize)panelControl).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Страница визарда.
        /// </summary>
        public class WizardPage : XtraUserControl
        {
            /// <summary>
            /// Возвращает имя страницы визарда.
            /// </summary>
            public virtual string GetPageTitle()
            {
                // Each concrete page must override this method. The base class exists only so the
                // designer can create it.
                throw new NotImplementedException("Virtual only for creation through WinFormsDesigner.");
            }
        }
    }
}
