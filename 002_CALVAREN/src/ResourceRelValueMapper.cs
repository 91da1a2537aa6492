/*
 * Maps personnel relation rows from the "_Relation" related master file onto
 * ResourceRelValueEntity records, and provides an AES helper for strings and byte arrays. The
 * mapper's filter selects a resource's stored values for one relation attribute within the current
 * client, and the same filter text keys the lookup of an existing entity. The cipher's string
 * methods wrap its byte methods with UTF-16 and Base64 conversion, and each byte-level Encrypt
 * draws a new IV, so encrypting the same text twice gives different output. The key must decode to
 * a valid AES key length, and Decrypt fails on input shorter than 16 bytes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Agresso.Meta;
using Agresso.Interface.HRMS.Personnel;
using CALVAREN.Definition.Structures;

    #region CommonExtensions
    #endregion

    #region FormExtensions
    #endregion

    #region BusinessLogicExtensions
    
#region Business Logic classes
#region Personnel Specific (PP01)
#region Resource Relation
#region Helper objects
/// <summary>
/// RetrieveEntityFromDataCarrier caches the matching entities for each filter-expression text,
/// ordered by DateFrom and then RelValue. It treats the master file's LineNo as a zero-based index
/// into that list, and later calls with the same filter text reuse the cached list without querying
/// again. For example, with three stored rows, LineNo 1 returns the second-earliest by DateFrom,
/// while LineNo 3 returns null. MapToRelatedEntity first sets ResourceId from the parent master
/// file and RelAttrId from the row. It then checks DateFrom and DateTo against date_from and
/// date_to through SetAndValidateIfValueIsDifferent, and removes the LineNo field that this lookup
/// reads.
/// </summary>
internal sealed class ResourceRelValueMapper: RelatedEntitySyncBase<IPersonnel,ResourceRelValueEntity>{[SpecialName]protected override System.String GetRelatedMasterFileName(){return "_Relation";}protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile,ResourceRelValueEntity entity){entity.ResourceId=relatedMasterFile.ParentMasterFile.Id;entity.RelAttrId=relatedMasterFile.GetFieldValue<System.String>("RelAttrId");SetAndValidateIfValueIsDifferent(entity,relatedMasterFile,"DateFrom","date_from");SetAndValidateIfValueIsDifferent(entity,relatedMasterFile,"DateTo","date_to");RemoveField(relatedMasterFile,"LineNo");base.MapToRelatedEntity(relatedMasterFile,entity);}protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile){return new TempTableQuery().AppendExpression("client",TempTableOperator.Equals,this.GetServiceContext().Client).And().AppendExpression("resource_id",TempTableOperator.Equals,relatedMasterFile.ParentMasterFile.Id).And().AppendExpression("rel_attr_id",TempTableOperator.Equals,relatedMasterFile.GetFieldValue<System.String>("RelAttrId"));}protected override void BeforeEntityAction(ResourceRelValueEntity entity){}protected override ResourceRelValueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile relatedMasterFile,TempTableQuery query){if(!this.relatedEntitiesByName.ContainsKey(query.FilterExpression)){this.relatedEntitiesByName.Add(query.FilterExpression,this.GetEntityContext().SelectEntities<ResourceRelValueEntity>(query,false).OrderBy(item=>item.DateFrom).ThenBy(item=>item.RelValue).ToList());}Int32 lineNo=relatedMasterFile.GetFieldValue<Int32>("LineNo");return relatedEntitiesByName[query.FilterExpression].Count>lineNo?relatedEntitiesByName[query.FilterExpression][lineNo]:null;}}
#region Mapping definition
#endregion

#region Context definition
#endregion

#endregion

#region Business logic methods
#endregion
#endregion
#region Public Encryption methods
#endregion
#region Private Encryption methods
/// <summary>
/// Output is the random 16-byte IV followed by the ciphertext; Decrypt reads the IV from the first
/// 16 bytes. Text is converted as UTF-16. Each instance keeps its own key.
/// </summary>
internal sealed class AesStringCipher: System.IDisposable{private readonly Byte[] key;private readonly AesCryptoServiceProvider aes;private readonly System.Text.UnicodeEncoding encoding;private readonly RandomNumberGenerator random;public AesStringCipher(System.String base64Key){this.key=Convert.FromBase64String(base64Key);this.random=RandomNumberGenerator.Create();this.aes=new AesCryptoServiceProvider();this.encoding=new System.Text.UnicodeEncoding();}public System.String Encrypt(System.String plainText){return Convert.ToBase64String(Encrypt(this.encoding.GetBytes(plainText)));}public System.String Decrypt(System.String cipherText){return this.encoding.GetString(Decrypt(Convert.FromBase64String(cipherText)));}public Byte[] Encrypt(Byte[] data){byte[] iv=GenerateIv();byte[] encrypted=aes.CreateEncryptor(key,iv).TransformFinalBlock(data,0,data.Length);return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(iv,encrypted));}public Byte[] Decrypt(Byte[] data){byte[] iv=System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(data,16));return aes.CreateDecryptor(key,iv).TransformFinalBlock(data,16,data.Length-16);}private Byte[] GenerateIv(){var iv=new Byte[16];random.GetBytes(iv);return iv;}public void Dispose(){this.aes?.Dispose();this.random?.Dispose();}}
#endregion

    #endregion

#endregion

    #endregion
