/*
 * Hosts the hybrid web view: the constructor ties a WebViewController to it and to the shared
 * CoreContext, OnAppearing loads www/index.html, and LoadFinished marks the page loaded and tells
 * the controller.
 */
using FidoUniversal.core;
using FidoUniversal.jsLayer;
using System;
using Xamarin.Forms;

namespace FidoUniversal
{
    public class SendObject
    {
        public string text { get; set; }
        public object native { get; set; }
    }

    public class InnerObject
    {
        public string name { get; set; }
    }


    public partial class HybridPage : ContentPage
    {
        private bool loaded = false;
        public HybridPage()
        {
            InitializeComponent();

            CoreContext currentContext = CoreContext.getInstance();

            WebViewController viewController = new WebViewController(hybridWebView, currentContext);
            // The controller is stored on the singleton context before initialize runs, so
            // anything reading context.viewController during setup finds it.
            currentContext.viewController = viewController;
            viewController.initialize();


            // Webview Platform Delegate Implementation 
            hybridWebView.LoadFinished += (s, e) => {
                this.loaded = true;
                viewController.onLoadFinished();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to this page reloads the web content.
            hybridWebView.LoadFromContent("www/index.html");
        }

        protected override bool OnBackButtonPressed()
        {
            CoreContext context = CoreContext.getInstance();
            string units = context.GetBackButtonAlertText();
            this.DisplayAlert("BACK BUTTON", units, "Ok");

            // True marks the press as handled, so Xamarin.Forms does not pop the page; the alert
            // is all the user sees.
            return true; // Always return true   
        }

    }
}
