/*
 * Holds the data of a license request as a Newtonsoft.Json object, where each public property is
 * written and read under the wire name in its JsonProperty attribute. Customer name, data source,
 * hardware id and client each come with a bool flag that travels beside the value. Nothing here
 * checks or uses those flags, and every setter stores its value as given.
 */
using Newtonsoft.Json;
using System;

namespace CALVAREN.ACT
{
	internal class LicenseRequest
	{
		private Guid id;
		private string customerName;
		/// <summary>
		/// Customer name and data source validation start switched on, while hardware id and client
		/// validation start off because bool fields default to false.
		/// </summary>
		private bool validateCustomerName = true;

		private string dataSource;
		private bool validateDataSource = true;

		private string hardwareId;
		private bool validateHardwareId;

		private string client;
		private bool validateClient;

		private string comments;

		/// <summary>
		/// Read from the local clock when the object is built, so its Kind is Local, while
		/// ExpirationDate starts with Kind Utc; deserializing JSON that carries request_date
		/// replaces it.
		/// </summary>
		private DateTime requestDate = DateTime.Now;
		/// <summary>
		/// Starts at 1 January 1900 marked as UTC and stays there unless a setter or incoming JSON
		/// changes it.
		/// </summary>
		private DateTime expirationDate = DateTime.SpecifyKind(new DateTime(1900, 1, 1), DateTimeKind.Utc);

		private bool saveStats;
		private string contract;
		private string version;
		private string versionLimit;

		/// <summary>
		/// The JSON name comes from PropertyName and not from the C# property name, so renaming a
		/// property leaves the wire format unchanged, but editing PropertyName changes it.
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		[JsonProperty(PropertyName = "ubw_customer_name")]
		public string CustomerName
		{
			get { return customerName; }
			set { customerName = value; }
		}

		[JsonProperty(PropertyName = "validate_customer_name")]
		public bool ValidateCustomerName
		{
			get { return validateCustomerName; }
			set { validateCustomerName = value; }
		}

		[JsonProperty(PropertyName = "ubw_datasource")]
		public string DataSource
		{
			get { return dataSource; }
			set { dataSource = value; }
		}

		[JsonProperty(PropertyName = "validate_datasource")]
		public bool ValidateDataSource
		{
			get { return validateDataSource; }
			set { validateDataSource = value; }
		}

		[JsonProperty(PropertyName = "ubw_hardware_id")]
		public string HardwareId
		{
			get { return hardwareId; }
			set { hardwareId = value; }
		}

		[JsonProperty(PropertyName = "validate_hardware_id")]
		public bool ValidateHardwareId
		{
			get { return validateHardwareId; }
			set { validateHardwareId = value; }
		}

		[JsonProperty(PropertyName = "ubw_client")]
		public string Client
		{
			get { return client; }
			set { client = value; }
		}

		[JsonProperty(PropertyName = "validate_client")]
		public bool ValidateClient
		{
			get { return validateClient; }
			set { validateClient = value; }
		}

		[JsonProperty(PropertyName = "comments")]
		public string Comments
		{
			get { return comments; }
			set { comments = value; }
		}

		[JsonProperty(PropertyName = "request_date")]
		public DateTime RequestDate
		{
			get { return requestDate; }
			set { requestDate = value; }
		}

		[JsonProperty(PropertyName = "expiration_date")]
		public DateTime ExpirationDate
		{
			get { return expirationDate; }
			set { expirationDate = value; }
		}

		[JsonProperty(PropertyName = "save_stats")]
		public bool SaveStats
		{
			get { return saveStats; }
			set { saveStats = value; }
		}

		[JsonProperty(PropertyName = "ubw_contract")]
		public string Contract
		{
			get { return contract; }
			set { contract = value; }
		}

		[JsonProperty(PropertyName = "version")]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		/// <summary>
		/// Version and VersionLimit are kept as plain strings; nothing in this class parses or
		/// compares them.
		/// </summary>
		[JsonProperty(PropertyName = "version_limit")]
		public string VersionLimit
		{
			get { return versionLimit; }
			set { versionLimit = value; }
		}
	}
}
