/*
 * Bridges a hybrid web view and the native core. The page sends JSON text through the "jsCall"
 * callback, and each text is turned into a Message. That message either changes a per-function
 * listener count or goes to the state manager as an operation. Native code answers by passing a
 * Message to one of the notify methods, and each one calls the JavaScript function of the same
 * name on the main thread. initialize must run before the page can send calls, and onLoadFinished
 * starts the web app on its first call only.
 */
using AutomaLibrary.Controls;
using AutomaLibrary.Ioc;
using AutomaLibrary.Serialization;
using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.ui;
using GalviNia.logger;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;



namespace FidoUniversal.jsLayer
{
    /**
     * JS Message exchanged between JS API and native controller
     */
    public class Message
    {
        /// <summary>
        /// Compared in callMethod with the add-listener and remove-listener modes; any other value
        /// is forwarded as an operation.
        /// </summary>
        public int operationMode { get; set; }
        public String nextOperationName { get; set; }
        public string prevOperationName { get; set; }
        public String asyncFunctionName { get; set; }
        public String operationName { get; set; }
        public Int32 requestId { get; set; }
        public Object data { get; set; }
        public String routeUrl { get; set; }
        public Boolean success { get; set; }
        public Int32 error { get; set; }
        public String inputItemName { get; set; }
    }

    public class WebViewController
    {
        public HybridWebView WebView { get { return webView; } }
        
        private HybridWebView webView;
        private CoreContext context;
        private Boolean loaded;

        // count of java script android method that are listening results
        private Dictionary<String, int> listeners;

        public WebViewController(HybridWebView webView, CoreContext context)
        {
            this.webView = webView;
            this.context = context;
            this.loaded = false;
            this.listeners = new Dictionary<string, int>();
        }

        
        public void initialize()
        {
            // Every string the page sends under this name is parsed as a Message. The serializer
            // is resolved from the container on each call, so it must be registered before the
            // first message arrives.
            this.webView.RegisterCallback("jsCall", (String t) =>
            {
                // decode js message   
                var serializer = Resolver.Resolve<IJsonSerializer>();
                var message = serializer.Deserialize<Message>(t);

                callMethod(message); 
            });
        }

        /**
         * Called when WebView is loaded
         */
        public void onLoadFinished()
        {
            // The loaded flag limits OnWebAppStart to the first call; later calls only reach the
            // assignment below.
            if (!loaded)
            {
                // call before main loading
                context.stateManager.OnWebAppStart();
            }

            loaded = true;
        }

        /**
         * Native return API
         */
        public void notifyCallback(Message message)
        {
            // The JavaScript call is queued on the main thread, so this returns before the page
            // has received the message and can be called from worker threads.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.webView.CallJsFunction("notifyCallback", message);
            });
        }

        public void notifyAsync(Message message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.webView.CallJsFunction("notifyAsync", message);
            });
        }

        public void notifyChangeView(Message message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.webView.CallJsFunction("notifyChangeView", message);
            });
        }

        // dispatch the js call to the native API
        private void callMethod(Message message)
        {
            // Listener bookkeeping ends here and never reaches the state manager.
            if (message.operationMode == OperationModeID.OPERATION_MODE_ADD_LISTENER)
            {
                addListener(message);
                return;
            }
            if (message.operationMode == OperationModeID.OPERATION_MODE_REMOVE_LISTENER)
            {
                removeListener(message);
                return;
            }
            this.context.stateManager.OnOperation(message);
        }

        /// <summary>
        /// Counts registrations per function name: two add messages for the same asyncFunctionName
        /// leave 2. A null name makes the dictionary throw ArgumentNullException.
        /// </summary>
        private void addListener(Message message)
        {
            int count = 0;
            if (this.listeners.ContainsKey(message.asyncFunctionName))
            {
                count = this.listeners[message.asyncFunctionName];
            }
            count++;
            this.listeners[message.asyncFunctionName] = count;
        }

        private void removeListener(Message message)
        {
            // Short-circuiting means the decrement only runs when the key exists, and the entry is
            // removed once it reaches zero. From 2, two removes leave no key, and removes for an
            // unknown name are ignored.
            if (this.listeners.ContainsKey(message.asyncFunctionName) && 
                (--this.listeners[message.asyncFunctionName] <= 0))
            {
                this.listeners.Remove(message.asyncFunctionName);
            }
        }

    }

    class ErrorData
    {
        public int errorCode;
        public String errorText;
    }

    public class ProgressData
    {
        /// <summary>
        /// The nullable members can be left empty when a step has no percentage or time estimate.
        /// </summary>
        public int totalSteps { get; set; }
        public int currentStep { get; set; }
        public double? currentStepPercentage { get; set; }
        public String currentStepInfo { get; set; }
        public string currentStepDetailInfo { get; set; }
        public int? remainingSeconds { get; set; }
    }
}
