/*
 * Turns messages from the web layer into operations and runs them on background tasks, so each
 * public entry point returns before the work finishes. OnOperation dispatches by operation mode:
 * callbacks run a single operation, while start, next, previous, exit and open become view
 * changes. A view change first runs an optional operation taken from the view being left, then the
 * show operation of the upcoming view. It reverts the view manager on any failure and walks past
 * views that ask to be skipped. OnWebAppStart does its work once per instance, guarded by
 * alreadyLoaded.
 */
using FidoUniversal.core.device;
using FidoUniversal.core.operation.message;
using FidoUniversal.core.operation.show;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using FidoUniversal.ui;
using System;
using System.Threading.Tasks;
using FidoUniversal.core.operation;

namespace FidoUniversal.core
{
    public class CoreStateManager
    {
		private CoreContext context;
		/// <summary>
		/// Set by the first OnWebAppStart; later calls, such as a reload of the web app, only log.
		/// </summary>
		bool alreadyLoaded;

		public CoreStateManager(CoreContext context)
		{
			this.context = context;
			alreadyLoaded = false;
		}

		public void ExecuteOperation(Message message)
		{
			BaseOperation operation = OperationUtil.getMessageOperation(message, context);
			ExecuteOperation(operation);
		}
		public void ExecuteOperation(Message message, Type operationType)
		{
			BaseOperation operation = OperationUtil.getMessageOperation(message, context, operationType);
			ExecuteOperation(operation);
		}
		
		/// <summary>
		/// Both operations are built on the caller's thread, then run in order on one background
		/// task; exceptions there are logged and never reach the caller.
		/// </summary>
		public void ExecuteChangeViewOperation(Message message, ViewDescriptor upcomingView, Type doOperationType, bool skippable, bool forwardDirection = true)
		{

			Type showOperationType = null;
			if (upcomingView != null)
			{
				showOperationType = upcomingView.ShowOperation;
			}
			
			ShowOperation showOperation = null;
			BaseOperation doOperation = null;
			if (doOperationType != null)
			{
				doOperation = OperationUtil.getMessageOperation(message, context, doOperationType);
			}
			if (showOperationType != null)
			{
				showOperation = OperationUtil.getShowOperation(upcomingView, context, showOperationType);
			}

			Task.Run(() => {
				try
				{
					//Execute do operation first
					bool ok = true;
					if(doOperation != null)
						ok = doOperation.execute();

					//Reverts operation on error
					if (!ok)
					{
						// A failed do operation reverts the view change, and because ok is false
						// the show operation is not run.
						revertChangeView(doOperation);
					}

					// Execute next view show operation ...
					if (ok && showOperation != null)
					{
						showOperation.Skippable = skippable;
						bool skipped = false;
						// Repeats while a show succeeds but asks to be skipped, moving one view
						// forward or back each time. Example: moving forward to B whose show
						// reports ToSkip, the next view C is shown. If C also skips and has no
						// successor, the main view is shown with skipping disabled.
						do
						{
							skipped = false;
							ok = showOperation.execute();

							//... on error revert action
							if (!ok)
							{
								revertChangeView(showOperation);
							}
							//... or skip view
							else if (skippable && showOperation.ToSkip)
							{
								skipped = true;
								context.Logger.info("SKIPPING UPCOMING VIEW \"{0}\"", upcomingView.Name);
								//View skipped, retrieve next view to open
								if (forwardDirection)
								{
									upcomingView = context.viewManager.getNextView();
								}
								else
								{
									upcomingView = context.viewManager.getPrevView();
								}
								context.Logger.debug("EVALUATING NEXT UPCOMING VIEW \"{0}\"", upcomingView);
								if (upcomingView == null)
								{
									upcomingView = context.viewManager.getMainView();
									// With skipping off, the main view's show cannot be skipped,
									// so the loop ends there instead of running past the end of
									// the sequence.
									skippable = false;
									context.Logger.debug("MAIN VIEW REACHED ON SKIPPNG. SKIP DISABLED");
								}
								showOperationType = upcomingView.ShowOperation;
								showOperation = OperationUtil.getShowOperation(upcomingView, context, showOperationType);
								context.Logger.info("EXECUTING NEW SHOW OPERATION {0}", showOperation);
							}
						} while (ok && skipped);
					}
					
				}
				catch (Exception e)
				{
					context.Logger.exception(e);
					context.Logger.error("ERROR ON CHANGE VIEW DUE PREVIOUS EXCEPTION");
				}
			});
		}
		private void revertChangeView(BaseOperation operation)
		{
			context.Logger.error("ERROR EXECUTING OPERATION \"{0}\"!! REVERTING VIEW CHANGE", operation);
			context.viewManager.revertChangeView();
		}
		
		public void ExecuteOperation(BaseOperation operation)
		{
			try
			{
				// The task's result is not observed; an exception inside the operation is logged
				// and turned into false.
				Task<bool> task = Task.Run(() => {
					try
					{
						return operation.execute();
					}
					catch (Exception e)
					{
						context.Logger.exception(e);
						context.Logger.error("EXCEPTION OCCURRED EXECUTING OPERATION \"{0}\"!!!", operation);
						return false;
					}
				});
			}
			catch (Exception exp)
			{
				// Catches only failures in scheduling the task, since errors inside it are handled
				// in the lambda.
				context.Logger.exception(exp);
				context.Logger.error("EXCEPTION OCCURRED EXECUTING OPERATION \"{0}\"!!!", operation);
			}
		
		}
		
		public void ExecuteActionStart(Message message)
		{
			// The message data carries the action mode. onActionStart runs first, so the view
			// manager's current view is already the action's first view.
			int actionMode = OperationUtil.TryCast<int>(message.data);
			context.onActionStart(actionMode);
			ViewDescriptor nextView = context.viewManager.getCurrentView();
			context.Logger.debug("START ACTION {0} VIEW {1}", actionMode, nextView.Name);
			
			// No do operation runs, and skipping is allowed, so the action opens at its first view
			// that is not skipped.
			ExecuteChangeViewOperation(message, nextView, null, true);
			
		}

		public void ExecuteActionAbort(Message message)
		{
			int? actionMode = context.currentAction?.ActionMode;
			ViewDescriptor nextView = context.viewManager.getMainView();
			context.Logger.debug("ABORT ACTION {0} ", actionMode);
			// AbortAction runs before the main view is shown, with skipping off.
			ExecuteChangeViewOperation(message, nextView, typeof(AbortAction), false );
		}
		
		public void ExecuteLogout(Message message)
		{
			// The context's abort runs synchronously, before the background LogoutAction and the
			// change to the login view.
			context.onActionAbort();
			ViewDescriptor nextView = context.viewManager.getViewByKey("login");
			context.Logger.debug("EXECUTING LOGOUT ");
			ExecuteChangeViewOperation(message, nextView, typeof(LogoutAction), false);
		}

		public void OnWebAppStart()
		{
			context.Logger.info("WEBAPP STARTED!");
			
			if (alreadyLoaded)
			{
				context.Logger.info("WEBAPP RELOADING!");
				return;
			}
			
			alreadyLoaded = true;
			// Devices start and the remembered login is checked before the first view is chosen,
			// so a remembered user lands on the main view instead of the login view.
			context.deviceManager.Start();
			context.Logger.info("DEVICE \"{0}\" IDENTIFIER {1}", XamDeviceManager.Instance.GetDeviceInfo(), XamDeviceManager.Instance.GetDeviceUniqueIdentifier());
			LoginCheck();
			ViewDescriptor initView = null;
			if (context.isUserLogged())
			{
				initView = context.viewManager.getMainView();
			}
			else
			{
				initView = context.viewManager.getViewByKey("login");
			}
			ExecuteChangeViewOperation(new Message(), initView, null, false );
		}

		public void OnOperation(Message message)
		{
			context.Logger.debug("ON OPERATION {0}", message.operationMode);
			// Modes without a case here are ignored.
			switch (message.operationMode)
			{
				
				case OperationModeID.OPERATION_MODE_CALLBACK:
					ExecuteOperation(message);
					break;
				
				case OperationModeID.OPERATION_MODE_START:
					ExecuteActionStart(message);
					break;
				
				case OperationModeID.OPERATION_MODE_NEXT:
				case OperationModeID.OPERATION_MODE_PREV:
					ViewManager viewManager = context.viewManager;
					ViewDescriptor currentView = viewManager.getCurrentView();
					ViewDescriptor nextView;
					Type operationType = null;
					bool forward = false;
					if (message.operationMode == OperationModeID.OPERATION_MODE_NEXT)
					{
						
						forward = true;
						if (currentView != null)
						{
							// The operation comes from the view being left, not the one being
							// entered; the direction decides whether its next or previous
							// operation is used.
							operationType = currentView.NextOperation;
						}
						nextView = viewManager.getNextView();
					}
					else
					{
						if (currentView != null)
						{
							operationType = currentView.PrevOperation;
						}
						nextView = viewManager.getPrevView();
					}
					// At either end of the sequence, the main view is used instead.
					if (nextView == null)
					{
						nextView = viewManager.getMainView();
					}
					context.Logger.debug("CHANGING VIEW {0} -> {1}", currentView != null ? currentView.Name : "?", nextView.Name);
					ExecuteChangeViewOperation(message, nextView, operationType, true, forward);
					break;

				case OperationModeID.OPERATION_MODE_EXIT:
					string abortAction = OperationUtil.TryCast<string>(message.data);
					// Exit with data "login" logs out; any other data, including none, aborts the
					// current action.
					if (abortAction != null && abortAction.Equals("login"))
					{
						ExecuteLogout(message);
					}
					else
					{
						ExecuteActionAbort(message);
					}
					break;
			
				case OperationModeID.OPERATION_MODE_OPEN:
					ViewDescriptor currentExtraView = context.viewManager.getCurrentView();
					string extraView = OperationUtil.TryCast<string>(message.data);
					ViewDescriptor nextExtraView = context.viewManager.getViewByKey(extraView);
					// Opening the view that is already current reverts the pending view change and
					// stops.
					if (currentExtraView != null && currentExtraView == nextExtraView)
					{
						context.Logger.error("EXTRA VIEW {0} ALREADY VISIBLE", nextExtraView.Name);
						context.viewManager.revertChangeView();
						return;
					}
					context.Logger.debug("CHANGING EXTRA VIEW {0} -> {1}", "?", nextExtraView.Name);
					// Extra views are opened without a do operation and without skipping.
					ExecuteChangeViewOperation(message, nextExtraView, null, false);
					break;

			}
		}

		public void onOperationComplete<D>(MessageOperation<D> operation)
		{
			
		}

		public void LoginCheck()
		{
			context.checkRememberedLogin();
		}

	}
}
