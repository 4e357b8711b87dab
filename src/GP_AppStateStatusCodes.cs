/// <summary>
/// Status result codes for App State API operations.
/// </summary>
public enum GP_AppStateStatusCodes {

	/// <summary>
	/// The operation was successCallBack
	/// </summary>
	STATUS_OK = 0,

	/// <summary>
	/// An unexpected internal error occurred on the server. This may happen sporadically; retrying the operation may
	/// lead to a successCallBack result.
	/// </summary>
	STATUS_INTERNAL_ERROR = 1,

	/// <summary>
	/// The server does not recognize this client. The client should be disconnected and reconnected to obtain a valid
	/// auth token, and then retry the operation.
	/// </summary>
	STATUS_CLIENT_RECONNECT_REQUIRED = 2,

	/// <summary>
	/// The data has been read from cache and may be out of date due to lack of network available at
	/// the moment. 
	/// Retry the operation to obtain fresh data from the server.
	/// </summary>
	STATUS_NETWORK_ERROR_STALE_DATA = 3,

	/// <summary>
	/// The data could not be obtained from either the network or the cache
	/// This status code may occur when there is no data available for the requested key.
	/// <p>This is not a fatal error, but there is no data available at the moment.
	/// </summary>
	STATUS_NETWORK_ERROR_NO_DATA = 4,

	/// <summary>
	/// The SDK encountered an unrecoverable error while running a network operation initiated from a non-blocking
	/// operation such as push or pull.
	/// This status code is provided for informational purposes only.
	/// <p>It's not a fatal error and the data will update to the latest once the client syncs up with server.
	/// </summary>
	STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5,

	/// <summary>
	/// The operation failed because of an error. Some examples:
	/// user not authenticated,
	/// network or service error.
	/// </summary>
	STATUS_NETWORK_ERROR_OPERATION_FAILED = 6,

	/// <summary>
	/// The attempt to initialize the state failed because the application was misconfigured.
	/// This error will occur if:
	/// <p><ul>
	/// <li>The app did not set the <c>games_app_id</c> resource value in the manifest</li>
	/// <li>The app did not enable the App State API for the app via the developer console</li>
	/// </ul>
	/// </p>
	/// </summary>
	STATUS_DEVELOPER_ERROR = 7,

	/// <summary>
	/// The server is executing this request, but the client SDK no longer needs the state.
	/// Often this status code occurs when an operation is aborted when the service is disconnected.
	/// The operation may or may not be executed by the server; clients should retry to confirm the operation is
	/// executed.
	/// </summary>
	STATUS_INTERRUPTED = 14,

	/// <summary>
	/// The client timed out while waiting for the server to complete the operation. The server may or may not execute
	/// the operation. Clients should retry to confirm the operation is executed.
	/// </summary>
	STATUS_TIMEOUT = 15,

	/// <summary>
	/// The operation failed because of a version conflict. The operation failed because there is a newer version of the
	/// state on the server. This can result from concurrent updates. The client
	/// should retry this operation.
	/// </summary>
	STATUS_WRITE_OUT_OF_DATE_VERSION = 2000,

	/// <summary>
	/// The state failed to be written because it exceeded the maximum size allowed for each key (guaranteed to be at
	/// least 128KB).
	/// </summary>
	STATUS_WRITE_SIZE_EXCEEDED = 2001,

	/// <summary>
	/// The attempt failed because there is no state associated with the specified key.
	/// </summary>
	STATUS_STATE_KEY_NOT_FOUND = 2002,

	/// <summary>
	/// The attempt to write the value failed because the total size and number of keys exceeds the application's
	/// allocation. Try condensing or removing unnecessary data.
	/// <p>Guaranteed to be at least 256KB total for an application.  Up to 4 Keys are guaranteed.
	/// </summary>
	STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003,
}
