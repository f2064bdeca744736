/*
 * Builds operations by reflection, passing the context plus a message or view descriptor to the
 * constructor. Each factory swallows any exception and returns null, so callers must check for
 * null. TryCast tries a direct cast before falling back to Convert.ChangeType.
 */
using System;
using GalviNia.logger;
using FidoUniversal.core;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.ui;
using FidoUniversal.core.operation.show;

namespace FidoUniversal.core.operation
{
	public class OperationUtil
	{
		private const String NAMESPACE = "FidoUniversal.core.operation.message";

		public static BaseOperation getMessageOperation (FidoUniversal.jsLayer.Message message, CoreContext context) 
		{
			BaseOperation operation = null;

			try
			{
				// The type name is the namespace joined to operationName, so AddDomain resolves to
				// FidoUniversal.core.operation.message.AddDomain. An unknown name makes
				// Type.GetType return null, CreateInstance throws, and the method returns null.
				operation = (BaseOperation)Activator.CreateInstance (Type.GetType (NAMESPACE + "." + message.operationName), context, message);
			}catch(Exception)
			{
			}

			return operation;
		}

		public static BaseOperation getMessageOperation (FidoUniversal.jsLayer.Message message, CoreContext context, Type operationType) 
		{
			BaseOperation operation = null;

			try
			{
				operation = (BaseOperation)Activator.CreateInstance (operationType, context, message);
			}catch(Exception)
			{
			}

			return operation;
		}

		public static ShowOperation getShowOperation(ViewDescriptor descriptor, CoreContext context, Type operationType){
			ShowOperation operation = null;

			try
			{
				operation = (ShowOperation)Activator.CreateInstance (operationType, context, descriptor);
			}catch(Exception)
			{
			}

			return operation;
		}

		public static D TryCast<D>(object data)
		{		
			D castedData = default(D);

			try
			{
				castedData = (D) data;
			}catch(InvalidCastException)
			{
				// A boxed int cast to double throws InvalidCastException, so a boxed 3 comes back
				// from here as 3.0. An exception thrown by ChangeType propagates to the caller.
				castedData = (D) Convert.ChangeType(data, typeof(D));
			}

			return castedData;
		}
		
	}

}
