/*
 * Client classes for a WCF web service. The base class opens a channel at construction, using the
 * binding below and the Url setting. It wraps that channel in a proxy that clears the thread's
 * synchronization context for each call, builds the credentials for every request and decodes
 * returned DataSets. Each subclass sends requests through that proxy: settings read and save,
 * queries, retrieval, and saving master files in batches with progress events. Dispose closes or
 * aborts the channel, then closes the factory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Threading;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Connection.Parser;
using CALVAREN.Service.Base.Types.OtherStructures;

// The desktop's clients of the CALVAREN web service: each opens a WCF channel on the contract to the
// service at the Url setting, and sends the user, company and password of the settings with every call.
namespace CALVAREN.Desktop.CALVARENServiceProxy
{
    internal abstract class ServiceClientBase : IDisposable
    {
        /// <summary>
        /// This instance owns the factory and the channel; Dispose releases both.
        /// </summary>
        private readonly ChannelFactory<ICALVARENService> _factory;
        private readonly ICALVARENService _channel;

        protected ServiceClientBase()
        {
            // The Url and binding are read once here, so later settings changes do not reach an
            // existing client.
            _factory = new ChannelFactory<ICALVARENService>(Binding(), new EndpointAddress(AppSettings.aiuv().Url));
            _channel = _factory.CreateChannel();
            // Every contract call made through aioc passes through Invoke below before it reaches
            // the real channel; a call made directly on _channel would skip the context clearing.
            this.aioc = (ICALVARENService)new NoSynchronizationContextProxy(_channel).GetTransparentProxy();
        }

        /// <summary>
        /// Makes each call with no synchronization context on the thread: under Mono the HTTP channel's
        /// request waits for work it posts to the caller's context, so a call from the UI thread never returned.
        /// </summary>
        private sealed class NoSynchronizationContextProxy : RealProxy
        {
            private readonly ICALVARENService _channel;

            internal NoSynchronizationContextProxy(ICALVARENService channel) : base(typeof(ICALVARENService))
            {
                _channel = channel;
            }

            public override IMessage Invoke(IMessage message)
            {
                // Remoting delivers each interface call to the proxy as a method-call message
                // carrying the method and its arguments.
                var call = (IMethodCallMessage)message;
                var context = SynchronizationContext.Current;
                // The caller's context is saved before it is cleared, and the finally block puts
                // it back, even when the call throws.
                SynchronizationContext.SetSynchronizationContext(null);
                try
                {
                    // The real channel method is called by reflection; the return message has no
                    // out arguments, hence null and 0.
                    return new ReturnMessage(call.MethodBase.Invoke(_channel, call.Args), null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException exception)
                {
                    // Reflection wraps anything the channel throws in TargetInvocationException;
                    // returning the inner exception makes the caller see the channel's own
                    // exception instead of the wrapper.
                    return new ReturnMessage(exception.InnerException, call);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }
        }

        /// <summary>The proxy of the service.</summary>
        protected ICALVARENService aioc { get; }

        /// <summary>SOAP 1.1 over HTTP, with room for the DataSets and records the service moves.</summary>
        internal static BasicHttpBinding Binding() => new BasicHttpBinding
        {
            MaxReceivedMessageSize = int.MaxValue,
            ReaderQuotas = { MaxStringContentLength = int.MaxValue, MaxArrayLength = int.MaxValue }
        };

        /// <summary>The credentials of the settings.</summary>
        protected WSCredentials aiod() => new WSCredentials
        {
            Username = AppSettings.aiuv().GetUserName(),
            Client = AppSettings.aiuv().atbd(),
            Password = AppSettings.aiuv().Password
        };

        /// <summary>
        /// The setting is read on each access, not cached.
        /// </summary>
        protected static bool Compress => AppSettings.aiuv().atdh();

        /// <summary>A DataSet the service sent: its XML (with schema), Base64, then gzip when compressed.</summary>
        protected DataSet aioi(DataSetSerialized result, bool compress)
        {
            // Decoding undoes the encoding in reverse order: gunzip to Base64 text when
            // compressed, then Base64 to bytes, then XML.
            var base64 = compress ? CompressionHelper.Decompress(result.Data) : result.Data;
            var dataSet = new DataSet();
            using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
            {
                // ReadSchema takes the table and column definitions from the inline schema, so the
                // tables need no prior setup.
                dataSet.ReadXml(stream, XmlReadMode.ReadSchema);
            }

            return dataSet;
        }

        public void Dispose()
        {
            // Channels made by ChannelFactory.CreateChannel implement IClientChannel, which gives
            // access to State, Abort and Close.
            var channel = (IClientChannel)_channel;
            // Close on a faulted channel throws, so a faulted channel is aborted, which drops it
            // without a closing handshake.
            if (channel.State == CommunicationState.Faulted)
            {
                channel.Abort();
            }
            else
            {
                channel.Close();
            }

            _factory.Close();
        }
    }

    /// <summary>The server's settings; the desktop keeps its own and takes the batch sizes from the server.</summary>
    internal sealed class SettingsServiceClient : ServiceClientBase
    {
        public SettingStructure GetSetting()
        {
            // The result starts from new local defaults; the server's copy only supplies values
            // for names both sides know.
            var server = this.aioc.GetSetting(new GetSettingRequest(new GetSettingRequestBody { credentials = aiod() })).Body.GetSettingResult;
            var settings = new SettingStructure();
            if (server?.BatchSizes != null)
            {
                // Entries with a null name, or a name the server lacks, keep their default size
                // and lock. For example, a local entry whose name the server has with size 500 and
                // lock true leaves this loop with those two values.
                foreach (var batchSize in settings.GetBatchSizes().Where(b => b.Name != null && server.BatchSizes.ContainsKey(b.Name)))
                {
                    batchSize.BatchSize = server.BatchSizes[batchSize.Name].BatchSize;
                    batchSize.LockBatchSize = server.BatchSizes[batchSize.Name].LockBatchSize;
                }
            }

            return settings;
        }

        /// <summary>Saves the batch sizes; the server's other settings are sent back as it has them.</summary>
        public void SaveSettings(SettingStructure settings, List<BatchSizeSettingStructure> batchSizes)
        {
            // The server's current settings are read just before the save, so they go back
            // unchanged. Only name, size and lock of each batch size are sent; the flags and
            // MinBatchSize are not.
            var server = this.aioc.GetSetting(new GetSettingRequest(new GetSettingRequestBody { credentials = aiod() })).Body.GetSettingResult;
            this.aioc.SaveSettings(new SaveSettingsRequest(new SaveSettingsRequestBody
            {
                credentials = aiod(),
                settings = server,
                batchSizes = batchSizes.Select(b => new BatchSizeDefinition { Name = b.Name, BatchSize = b.BatchSize, LockBatchSize = b.LockBatchSize }).ToList()
            }));
        }
    }

    /// <summary>Queries and lookups of the ERP database through the service.</summary>
    internal sealed class DataQueryClient : ServiceClientBase
    {
        /// <summary>
        /// Each value and description pair of the response becomes one structure, in the response's
        /// order.
        /// </summary>
        private static List<ValueDescriptionStructure> ToList(ValueDescriptionsResponse response) =>
            response.Values.Select(v => new ValueDescriptionStructure(v.Value, v.Description)).ToList();

        public DataSet GetDataSet(string sql)
        {
            // The same switch asks the service to compress and tells aioi to decompress the
            // answer.
            var response = this.aioc.GetDataSet(new GetDataSetRequest(new GetDataSetRequestBody { credentials = aiod(), sql = sql, compress = Compress }));
            return aioi(response.Body.GetDataSetResult, Compress);
        }

        public List<ValueDescriptionStructure> Execute(string valueColumn, string descriptionColumn, string tableName, string filter, string orderColumn)
        {
            var response = this.aioc.ExecuteValueDescriptionQuery(new ExecuteValueDescriptionQueryRequest(new ExecuteValueDescriptionQueryRequestBody
            {
                credentials = aiod(),
                valueColumn = valueColumn,
                descriptionColumn = descriptionColumn,
                tableName = tableName,
                filter = filter,
                orderColumn = orderColumn
            }));
            return ToList(response.Body.ExecuteValueDescriptionQueryResult);
        }

        public List<ValueDescriptionStructure> Execute(string query)
        {
            var response = this.aioc.ExecuteRawQuery(new ExecuteRawQueryRequest(new ExecuteRawQueryRequestBody { credentials = aiod(), query = query }));
            return ToList(response.Body.ExecuteRawQueryResult);
        }

        public List<ValueDescriptionStructure> ExecuteObjectData(string assembly, string type, string arguments, string fieldName, string tableName, string client)
        {
            var response = this.aioc.GetDataListValues(new GetDataListValuesRequest(new GetDataListValuesRequestBody
            {
                credentials = aiod(),
                assembly = assembly,
                type = type,
                arguments = arguments,
                fieldName = fieldName,
                tableName = tableName,
                client = client
            }));
            return ToList(response.Body.GetDataListValuesResult);
        }

        public MatrixStructure GetMatrixDefinition(string client, int matrixId)
        {
            var response = this.aioc.GetMatrixDefinition(new GetMatrixDefinitionRequest(new GetMatrixDefinitionRequestBody { credentials = aiod(), client = client, matrixId = matrixId }));
            return response.Body.GetMatrixDefinitionResult;
        }
    }

    /// <summary>The generate job's retrieve of the rows of a master file and its related files.</summary>
    internal sealed class DataRetriever : ServiceClientBase
    {
        public DataSet Execute(MainSelect mainSelect, List<ChildSelect> childSelects)
        {
            var response = this.aioc.RetrieveData(new RetrieveDataRequest(new RetrieveDataRequestBody
            {
                credentials = aiod(),
                mainSelect = mainSelect,
                childSelects = childSelects,
                compress = Compress
            }));
            return aioi(response.Body.RetrieveDataResult, Compress);
        }
    }

    /// <summary>
    /// The load job's save: the records go to the service in batches of the master file's batch size
    /// (all at once without one), encrypted when the encryption switch is on; each batch gives one result.
    /// </summary>
    internal sealed class MasterFileSaver : ServiceClientBase
    {
        public event EventHandler<ProgressEventArgs> ProgressEvt;

        public List<KeyResult> HandleSaveRequests(IMasterFile[] masterFiles)
        {
            var results = new List<KeyResult>();
            // The early return keeps the code below from reading masterFiles[0] on an empty array.
            if (masterFiles.Length == 0)
            {
                return results;
            }

            // The encryption switch is read once and applies to every batch.
            var encrypt = AttributeRegistry.IsEncryptMethodAES();
            // The size is looked up by the first record's master file name and used for all
            // records. A missing setting, entry or name at any step gives 0.
            var batchSize = AppSettings.GetInstance().ServerSettings?.GetBatchSizes()?.FirstOrDefault(b => b.Name == masterFiles[0].MasterFileName)?.BatchSize ?? 0;
            if (batchSize <= 0)
            {
                // A size of zero or less sends everything as one batch.
                batchSize = masterFiles.Length;
            }

            // Example: 250 records with size 100 give starts 0, 100 and 200, so batches hold 100,
            // 100 and 50 records.
            for (var start = 0; start < masterFiles.Length; start += batchSize)
            {
                var batch = masterFiles.Skip(start).Take(batchSize).ToList();
                // Progress is sent before each batch, as the percent of records already sent,
                // using integer division: 0, 40 and 80 for the example above.
                this.ProgressEvt?.Invoke(this, new ProgressEventArgs(masterFiles[0].DisplayName, start * 100 / masterFiles.Length));
                var response = this.aioc.SaveUpdate(new SaveUpdateRequest(new SaveUpdateRequestBody
                {
                    credentials = aiod(),
                    masterFiles = new WebServiceParser().ParseWebServiceMasterFiles(batch, encrypt),
                    encrypted = encrypt
                }));
                var saved = response.Body.SaveUpdateResult;
                var result = new KeyResult();
                // Each batch's response becomes one KeyResult holding its errors and its
                // old-to-new key pairs, so results line up with batches in order.
                result.Errors.AddRange(saved.Errors);
                result.KeyFieldValue.AddRange(saved.MasterFileKeys.Select(k => new KeyPair { Key = k.KeyFieldOldValue, Value = k.KeyFieldNewValue }));
                results.Add(result);
            }

            // The final 100 is sent only after every batch has returned.
            this.ProgressEvt?.Invoke(this, new ProgressEventArgs(masterFiles[0].DisplayName, 100));
            return results;
        }
    }
}
