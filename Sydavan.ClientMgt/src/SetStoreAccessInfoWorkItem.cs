/*
 * Applies one store access operation to a named store through a native call, and maps the native
 * status to exceptions with its own override in place of the inherited translation.
 */
using System;
using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt
{
	internal class SetStoreAccessInfoWorkItem : WorkItem
	{
		private StoreAccessOperations _op;
		private string _storeName;
		private MGTI_STORE_ACC_INFO _store_acc_info;
		
		public SetStoreAccessInfoWorkItem(string storeName, MGTI_STORE_ACC_INFO store_acc_info, StoreAccessOperations operation, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			this._storeName = storeName;
			this._op = operation;
			_store_acc_info = new MGTI_STORE_ACC_INFO(store_acc_info);
		}
		
		public override void DoWork()
		{
			int status;
			// Only an update sends the access settings; every other operation passes null, with
			// the operation code narrowed to a byte.
			if (_op == StoreAccessOperations.STOREACC_UPDATE) 
			{
				status = mgt_cli.Climgt_set_store_acc_info(_storeName, _store_acc_info, (byte)_op);
			}
			else
			{
				status = mgt_cli.Climgt_set_store_acc_info(_storeName, null, (byte)_op);
			}
			AsyncResult.Exception = TranslateStatus(status);
			AsyncResult.Result = this;
		}
		
		/// <summary>
		/// Several cases read the native last error value to choose the exception type or message,
		/// so it must be read here, right after the native call.
		/// </summary>
		protected override Exception TranslateStatus(int status)
		{
			StateServerErrors errorCode = (StateServerErrors)status;
			
			switch (errorCode)
			{
				case StateServerErrors.CANT_CREATE:
					return new CantCreateException((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval());
					
				case StateServerErrors.CANT_WRITE:
					return new ClientManagementException("Changes to the store access configuration could not be written to the sydavan_client_params.txt file.");
					
				case StateServerErrors.CANT_COMPLETE:
					// CANT_COMPLETE is split by the last error value: MGT_BACK_REST_ACTIVE and
					// MGT_STORE_ACC_DESELECT_ERROR get their own messages, and any other value is
					// reported as unexpected.
					int errValue = mgt_cli.Climgt_get_last_errval();
					if (errValue == (int)BadParameterErrorValues.MGT_BACK_REST_ACTIVE)
					{
						return new CantCompleteCommandException("Cannot interrupt ongoing operation with the SYDAVAN service.");
					} 
					else if (errValue == (int)BadParameterErrorValues.MGT_STORE_ACC_DESELECT_ERROR)
					{
						return new CantCompleteCommandException("Cannot deselect the store because it was not previously selected.");
					}
					else 
					{
						return new NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + errValue.ToString());
					}
					
				case StateServerErrors.BAD_VALUE:
					return new CliMgtParameterException((BadParameterErrorValues)mgt_cli.Climgt_get_last_errval());

				case StateServerErrors.BAD_ARGS:
					return new ArgumentException(StringResources.ERR_VAL_BAD_STORE_NAME);

				default:
					// For a status with no case above, a positive value gives null, so DoWork
					// records no exception, while zero or a negative value is reported as an
					// unexpected return code.
					if(status > 0)
					{
						return null;
					}
					else
					{
						return new NotSupportedException(StringResources.ERR_UnexpectedCliMgtReturnCode + status.ToString());
					}
			}
		}
	}
}
