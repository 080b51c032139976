namespace sydavan_azure_adapter
{
	/// <summary>
	/// Return codes of the adapter commands
	/// </summary>
	public static class ReturnCodes
	{
		/// <summary>
		/// No errors
		/// </summary>
		public const int Success = 0;

		/// <summary>
		/// Unable to connect to the service.
		/// </summary>
		public const int ServiceError = 1;

		/// <summary>
		/// Invalid arguments (INCLUDING missing or incorrect subscription)
		/// </summary>
		public const int ArgumentError = 2;

		/// <summary>
		/// Not authorized
		/// </summary>
		public const int AuthorizationError = 3;

		/// <summary>
		/// Service did not respond within the timeout window
		/// </summary>
		public const int ServiceTimeoutError = 4;

		/// <summary>
		/// The store name or the resource group do not exist if the store name is in use this command
		/// may produce an authorization error, if the store name is in use but the resource group is incorrect
		/// </summary>
		public const int StoreDoesNotExistError = 5;

		/// <summary>
		/// The certificate was not able to be loaded
		/// </summary>
		public const int UnableToLoadCertificate = 6;
	}
}
