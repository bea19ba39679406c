/*
 * Builds a modal alert popup from the given text, hiding each optional part whose argument is
 * null. All three constructors fill the same named elements the same way and then set the view
 * model as the binding context. The second constructor also picks between two title labels. The
 * third can stop a background tap from closing the popup. CloseModal removes the topmost popup
 * from the popup navigation stack.
 */
using System;
using ZalreRen.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopupPage
    {
        //Constructor
        public AlertPopupPage(string title, string subtitle, string acceptButton, string rejectButton, BaseViewModel viewModel, bool crossButtonStatus)
        {
            // The named elements exist only after this call, so it must come before any assignment
            // to them.
            InitializeComponent();

            // The title is assigned without a null check, unlike the optional parts below.
            MyAlertTitle.Text = title;
            
            // Only null hides the subtitle; an empty string still shows the label, with no text.
            if (subtitle == null)
                MyAlertSubtitle.IsVisible = false;
                
            else
                MyAlertSubtitle.Text = subtitle;
                
            // A null label hides the whole button element, while a non-null label goes into its
            // separate text element.
            if (acceptButton == null)
                MyAlertAcceptButton.IsVisible = false;
                
            else
                MyAlertAcceptText.Text = acceptButton;
                
            if (rejectButton == null)
                MyAlertReject.IsVisible = false;
                
            else
                MyAlertRejectText.Text = rejectButton;
                
            // Visibility is set in both branches, so the cross button always matches the flag.
            if (!crossButtonStatus)
                CrossButton.IsVisible = false;
                
            else
                CrossButton.IsVisible = true;

            // Bindings declared on the page resolve against this view model.
            BindingContext = viewModel;
        }

        public AlertPopupPage(string title, string subtitle, string acceptButton, string rejectButton, BaseViewModel viewModel, bool crossButtonStatus, bool isTitleBold)
        {
            InitializeComponent();
            // Exactly one title label is visible: with isTitleBold true, MyAlertTitle shows the
            // title and MyAlertTitleRegular is hidden; with false, the reverse.
            MyAlertTitleRegular.IsVisible = !isTitleBold;
            MyAlertTitleRegular.Text = title;
            if (isTitleBold)
            {
                MyAlertTitle.Text = title;
            }
            MyAlertTitle.IsVisible = isTitleBold;
            
            if (subtitle == null)
                MyAlertSubtitle.IsVisible = false;
                
            else
                MyAlertSubtitle.Text = subtitle;
                
            if (acceptButton == null)
                MyAlertAcceptButton.IsVisible = false;
                
            else
                MyAlertAcceptText.Text = acceptButton;
                
            if (rejectButton == null)
                MyAlertReject.IsVisible = false;
                
            else
                MyAlertRejectText.Text = rejectButton;
                
            if (!crossButtonStatus)
                CrossButton.IsVisible = false;
                
            else
                CrossButton.IsVisible = true;

            BindingContext = viewModel;
        }
        
        public AlertPopupPage(bool closeWhenBackgroundIsClicked, string title, string subtitle, string acceptButton, string rejectButton,
                              BaseViewModel viewModel, bool crossButtonStatus)
        {
            InitializeComponent();

            // Only false is applied here; true leaves the existing setting unchanged.
            if (!closeWhenBackgroundIsClicked)
            {
                CloseWhenBackgroundIsClicked = false;
            }
            
            MyAlertTitle.Text = title;

            if (subtitle == null)
                MyAlertSubtitle.IsVisible = false;
                
            else
                MyAlertSubtitle.Text = subtitle;
                
            if (acceptButton == null)
                MyAlertAcceptButton.IsVisible = false;
                
            else
                MyAlertAcceptText.Text = acceptButton;
                
            if (rejectButton == null)
                MyAlertReject.IsVisible = false;
                
            else
                MyAlertRejectText.Text = rejectButton;
                
            if (!crossButtonStatus)
                CrossButton.IsVisible = false;
                
            else
                CrossButton.IsVisible = true;

            BindingContext = viewModel;
        }

        public void CloseModal(object sender, EventArgs eventArgs)
        {
            // The task is not awaited, so the handler returns before the pop finishes.
            PopupNavigation.Instance.PopAsync();
        }
    }
}
