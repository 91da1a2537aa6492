/*
 * Imports user master files: it loads existing user rows and their related tables into one data
 * carrier, maps each incoming master file onto a user entity, and adds or updates the security,
 * role-detail, user-link and role-access rows before save. MapToEntity pulls password, domain,
 * token and expiry values out of the master file into instance fields.
 * AddDefaultUserSecurityRowIfAdding later writes those fields into the security row, so for a
 * given master file MapToEntity has to run before CallCustomRelationServices.
 * BeforeHandleMasterfile and BeforeSave check role dates and default clients against rows already
 * loaded by UseCaseSelect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using Agresso.Server.Data;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Handler.Context;
using CALVAREN.Handler.Structures;
using CALVAREN.Service.Base;

internal sealed class UserMasterFileHandler : MasterFileImporter<IUser, UserEntity>
{
    /// <summary>
    /// Created on first use by SetRelation, so master files without resource links never build the
    /// role-access object.
    /// </summary>
    private readonly Lazy<IRoleAccess> _accessManipulator = ObjectFactory.CreateInstanceLazy<IRoleAccess>();
    /// <summary>
    /// Holds a value taken from the current master file by MapToEntity, for the security row; it is
    /// reset to empty at the start of each MapToEntity call.
    /// </summary>
    private string _password;
    private string _domainInfo;
    private string _tokenId;
    /// <summary>
    /// Null means the master file had no such field, so the security row keeps its existing value;
    /// the same holds for _passwordNeverExpires.
    /// </summary>
    private bool? _forcePasswordChange;
    private bool? _passwordNeverExpires;

    public UserMasterFileHandler(CalvarenServiceContext context) : base(context)
    {
    }

    private UserRoleDetailSync CreateUarOps()
    {
        return new UserRoleDetailSync(GetServiceContext(), GetDataCarrier());
    }

    protected internal override AddressImport CreateWildcardQuery()
    {
        return new AddressImport(GetServiceContext(), GetDataCarrier(), "*");
    }

    protected internal override DataCarrier UseCaseSelect(EntityQuery query)
    {
        // Each Get method runs its own read into this carrier. GetUserDetail must run before
        // GetUsersUnitSettings, because the latter takes its role IDs from the user detail rows
        // already loaded.
        var carrier = new DataCarrier();
        GetUsers(query, carrier);
        GetUserDetail(carrier);
        GetAddresses(carrier);
        GetUserSec(carrier);
        GetUserLinks(carrier);
        GetUsersUnitSettings(carrier);

        // Addresses join on dim_value rather than user_id, so a user's address rows are those
        // whose dim_value equals the user ID.
        carrier.AddRelation("aaguser", "user_id", "acruserlink", "user_id");
        carrier.AddRelation("aaguser", "user_id", "aaguserdetail", "user_id");
        carrier.AddRelation("aaguser", "user_id", "agladdress", "dim_value");

        // Marks every loaded row as unchanged, so only edits made after the select count as
        // changes when saving.
        carrier.AcceptChanges();

        return carrier;
    }

    protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, UserEntity entity)
    {
        base.BeforeHandleMasterfile(masterFile, entity);

        var rml = masterFile.RelatedMasterFiles;
        // Only master files that carry role-client links have their role dates checked.
        if (!rml.Any(x => x.MasterFileName.Contains("RoleClient"))) return;

        // Keeps roles that are not valid today, i.e. they start after today or ended before today.
        var userRoles = GetDataCarrier().GetEntities<RoleHeaderEntity>()
                                        .Where(roleHeader => roleHeader.DateFrom > DateTime.Today || roleHeader.DateTo < DateTime.Today);

        foreach (var role in userRoles)
        {
            // An out-of-date role that the incoming file still links cannot be kept, so an error
            // is recorded and its detail row is left alone.
            if (masterFile.RelatedMasterFiles.Any(directRole => directRole.MasterFileName.Contains("RoleClient") &&
                                                                directRole.GetFieldValue<string>("RoleId") == role.RoleId))
            {
                GetServiceContext().AddError($"Due to UBW limitations, the link between user {masterFile.Id} and role {role.RoleId} must be removed from the excel or the role dates fixed in UBW." +
                                             Environment.NewLine +
                                             $"The role dates ({role.DateFrom:yyyy/MM/dd} - {role.DateTo:yyyy/MM/dd}) " +
                                             $"are outside the current date ({DateTime.Today:yyyy/MM/dd})");
                continue;
            }


            // An out-of-date role that the file no longer links has its user detail row removed,
            // if the carrier holds one.
            var userDetail = GetDataCarrier().SelectOne<UserDetailEntity>($"user_id = '{masterFile.Id}' and role_id = '{role.RoleId}'");
            userDetail?.Remove();
        }
    }

    private void GetUsersUnitSettings(DataCarrier outCar)
    {
        var roleIds = outCar.GetEntities<UserDetailEntity>()
                            .Select(entity => entity.RoleId);

        // Role IDs linked by any master file in the current import are loaded as well, so roles a
        // user is about to receive are present even if no user holds them yet.
        var roleIdsToRetain = GetServiceContext().MasterFiles
                                                 .SelectMany(mf => mf.RelatedMasterFiles.Where(rmf => rmf.MasterFileName == "User_RoleClient"))
                                                 .Select(rmf => rmf.GetFieldValue<string>("RoleId"))
                                                 .Where(id => !string.IsNullOrEmpty(id))
                                                 .ToArray();

        // For example, detail roles A and B plus linked roles B and C give A, B, C. That yields
        // the placeholders @role_id0,@role_id1,@role_id2, and each is bound in the loop below.
        var roleIdsCommaSeparated = roleIds.Union(roleIdsToRetain).Distinct().ToArray();

        // With no role IDs at all, a literal empty string keeps the IN clause valid SQL.
        var roleIdParameters = roleIdsCommaSeparated.Length == 0
            ? "''"
            : string.Join(",", roleIdsCommaSeparated.Select((id, index) => "@role_id" + index));

        var aagroleSql = new Sql("SELECT * from aagrole WHERE role_id IN (" + roleIdParameters + ")");
        for (var index = 0; index < roleIdsCommaSeparated.Length; index++)
        {
            aagroleSql["role_id" + index] = roleIdsCommaSeparated[index];
        }

        // The table is created before the read, so the carrier has a role table even when no role
        // rows come back.
        outCar.CreateTable<RoleHeaderEntity>();
        DatabaseContext.Current.Read(aagroleSql, outCar, "aagrole");
    }

    private void GetUserLinks(DataCarrier outCar)
    {
        var eqUserLink = new EntityQuery(typeof(UserLinkEntity));
        // Like the other readers below, this one is limited to the IDs of the master files being
        // imported through GetIdFilter.
        eqUserLink.AddFilter("user_id", BinOpType.IN, GetIdFilter());
        var adapter = new EntityQueryAdapter(eqUserLink);

        outCar.CreateTable<UserLinkEntity>();
        DatabaseContext.Current.Read(adapter.CreateQuery(), outCar, "acruserlink");
    }

    private void GetAddresses(DataCarrier outCar)
    {
        var eqAddress = new EntityQuery(typeof(AddressEntity));
        eqAddress.AddFilter("dim_value", BinOpType.IN, GetIdFilter());
        var adapter = new EntityQueryAdapter(eqAddress);

        outCar.CreateTable<AddressEntity>();
        DatabaseContext.Current.Read(adapter.CreateQuery(), outCar, "agladdress");
    }

    private void GetUserSec(DataCarrier outCar)
    {
        var eqUserSec = new EntityQuery(typeof(UsersecEntity));
        eqUserSec.AddFilter("user_id", BinOpType.IN, GetIdFilter());
        var adapter = new EntityQueryAdapter(eqUserSec);

        outCar.CreateTable<UsersecEntity>();
        DatabaseContext.Current.Read(adapter.CreateQuery(), outCar, "aagusersec");
    }

    private void GetUserDetail(DataCarrier outCar)
    {
        var eqUserDetail = new EntityQuery(typeof(UserDetailEntity));
        eqUserDetail.AddFilter("user_id", BinOpType.IN, GetIdFilter());
        var adapter = new EntityQueryAdapter(eqUserDetail);

        outCar.CreateTable<UserDetailEntity>();
        DatabaseContext.Current.Read(adapter.CreateQuery(), outCar, "aaguserdetail");
    }

    private static void GetUsers(EntityQuery query, DataCarrier carrier)
    {
        var adapter = new EntityQueryAdapter(query);

        carrier.CreateTable<UserEntity>();
        DatabaseContext.Current.Read(adapter.CreateQuery(), carrier, "aaguser");
    }

    protected internal override bool BeforeSave()
    {
        // Default clients are validated first, and any error is recorded before the base save
        // logic runs.
        ValidateDefaultClient();
        return base.BeforeSave();
    }

    private void ValidateDefaultClient()
    {
        UserEntity currEntity = null;
        // Users with an empty default client are skipped. Each other user's def_client must pass
        // the use-case field validation, or an error is recorded against the current master file
        // ID.
        foreach (var userEntity in GetDataCarrier().GetEntities<UserEntity>()
                                                   .Where(x => !string.IsNullOrEmpty(x.DefClient)))
        {
            currEntity = userEntity;
            if (UseCaseValidateField(currEntity, "def_client"))
            {
                continue;
            }

            GetServiceContext().AddError($"{GetMasterFile().Id}: Invalid default client {currEntity.DefClient}. Make sure that is defined in the \"Role and client\" tab");
        }
    }

    protected internal override bool PostSave(bool saveSucceeded)
    {
        return base.PostSave(saveSucceeded);
    }

    /// <summary>
    /// Runs in this order: the default user detail row, the default security row, the resource
    /// links, and then the role sync.
    /// </summary>
    protected internal override void CallCustomRelationServices(IMasterFile currentMasterFile, UserEntity entity)
    {
        AddDefaultSecurityRowIfAdding(currentMasterFile);
        AddDefaultUserSecurityRowIfAdding(currentMasterFile);
        SetRelation(currentMasterFile);
        CreateUarOps().SetRelations(currentMasterFile, entity);
    }

    private void AddDefaultSecurityRowIfAdding(IMasterFile currentMasterFile)
    {
        if (currentMasterFile.Operation != Operation.Insert)
        {
            return;
        }

        var rml = currentMasterFile.RelatedMasterFiles;
        // When the file brings its own role-client links, those supply the user detail rows, so no
        // default row is added.
        if (rml.Any(rmf => rmf.MasterFileName.Contains("RoleClient")))
        {
            return;
        }

        GetUseCase().AddUserDetailRow(GetDataCarrier(), GetServiceContext().Client, string.Empty, true, currentMasterFile.Id, "N");
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        var query = new EntityQuery(typeof(UserEntity));
        query.AddFilter("user_id", BinOpType.IN, GetIdFilter());
        return query;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile currentMasterFile)
    {
        // Narrows the work to the single user whose ID matches the master file being handled.
        return new TempTableQuery().AppendExpression("user_id", TempTableOperator.EQ, currentMasterFile.Id);
    }

    protected internal override void MapToEntity(IMasterFile currentMasterFile, UserEntity targetEntity)
    {
        // Clears the values kept from a previous master file, so a field missing from this file
        // does not reuse an earlier user's password or settings.
        _password = string.Empty;
        _domainInfo = string.Empty;
        _tokenId = null;
        _forcePasswordChange = null;
        _passwordNeverExpires = null;

        // A user ID with any lowercase letter is rejected, and nothing is mapped onto the entity.
        if (GetMasterFile().Id.Any(char.IsLower))
        {
            GetServiceContext().AddError($"{GetMasterFile().Id}: User Id field must be in uppercase");
            return;
        }

        SetAndValidateIfValueIsDifferent(targetEntity, currentMasterFile, "UserId", "user_id");
        SetAndValidateIfValueIsDifferent(targetEntity, currentMasterFile, "DateTo", "date_to");
        SetAndValidateIfValueIsDifferent(targetEntity, currentMasterFile, "DateFrom", "date_from");

        // Each of these fields is copied into an instance field and then removed from the master
        // file before MapEntityFromMasterFile runs, so the generic mapping never sees them.
        if (currentMasterFile.FieldExists("ABWPassword", true))
        {
            _password = currentMasterFile.GetFieldValue<string>("ABWPassword");
            RemoveField(currentMasterFile, "ABWPassword", false);
        }

        if (currentMasterFile.FieldExists("DomainInfo", true))
        {
            _domainInfo = currentMasterFile.GetFieldValue<string>("DomainInfo");
            RemoveField(currentMasterFile, "DomainInfo", false);
        }

        if (currentMasterFile.FieldExists("Unit4Id", true))
        {
            _tokenId = currentMasterFile.GetFieldValue<string>("Unit4Id");
            RemoveField(currentMasterFile, "Unit4Id", false);
        }

        if (currentMasterFile.FieldExists("ForcePasswordChange", true))
        {
            _forcePasswordChange = currentMasterFile.GetFieldValue<bool>("ForcePasswordChange");
            RemoveField(currentMasterFile, "ForcePasswordChange", false);
        }

        if (currentMasterFile.FieldExists("PasswordNeverExpires", true))
        {
            _passwordNeverExpires = currentMasterFile.GetFieldValue<bool>("PasswordNeverExpires");
            RemoveField(currentMasterFile, "PasswordNeverExpires", false);
        }

        if (currentMasterFile.FieldExists("TimeFrom", true))
        {
            var time = currentMasterFile.GetFieldValue<string>("TimeFrom");
            int field_time;
            // Colons are stripped before parsing, so "08:30" becomes 830. An empty or non-numeric
            // value leaves the entity's TimeFrom unchanged, and the field is removed either way.
            if (!string.IsNullOrEmpty(time) && int.TryParse(time.Replace(":", ""), out field_time))
            {
                targetEntity.TimeFrom = field_time;
            }

            RemoveField(currentMasterFile, "TimeFrom", false);
        }

        if (currentMasterFile.FieldExists("TimeTo", true))
        {
            var time = currentMasterFile.GetFieldValue<string>("TimeTo");
            int field_time;
            if (!string.IsNullOrEmpty(time) && int.TryParse(time.Replace(":", ""), out field_time))
            {
                targetEntity.TimeTo = field_time;
            }

            RemoveField(currentMasterFile, "TimeTo", false);
        }

        // The flag-backed values are copied first, so the generic mapping below can still
        // overwrite them with values from the file.
        targetEntity.WorkFlow = targetEntity.WorkFlowFlag;
        targetEntity.Administrator = targetEntity.AdministratorFlag;
        targetEntity.MenuAccess = targetEntity.MenuAccessFlag;

        MapEntityFromMasterFile(targetEntity, currentMasterFile);

        targetEntity.UserId = targetEntity.UserId;
    }

    private void AddDefaultUserSecurityRowIfAdding(IMasterFile currentMasterFile)
    {
        try
        {
            // On insert, a default security row is created first, and the lookup below finds it by
            // user ID, ignoring case.
            if (currentMasterFile.Operation == Operation.Insert)
            {
                GetUseCase().AddDefaultSecurityRow(GetDataCarrier(), currentMasterFile.Id);
            }

            var addedUSer = GetDataCarrier().GetEntities<UsersecEntity>()
                                            .FirstOrDefault(entity => string.Equals(entity.UserId, currentMasterFile.Id, StringComparison.CurrentCultureIgnoreCase));

            // A new row gets every captured value, including an empty password or domain. The
            // token and the two booleans are applied only when the file supplied them.
            if (currentMasterFile.Operation == Operation.Insert && addedUSer != null)
            {
                addedUSer.UserId = currentMasterFile.Id;
                addedUSer.UserStamp = Agresso.Foundation.AppContext.Session.UserId;
                addedUSer.Variant = 4;
                addedUSer.DomainInfo = _domainInfo;
                addedUSer.ABWPassword = _password;
                if (!string.IsNullOrEmpty(_tokenId))
                {
                    addedUSer.IdentityServicesInfo = _tokenId;
                } 
                addedUSer.ConfirmABWPassword = _password;
                if (_forcePasswordChange != null)
                {
                    addedUSer.ForcePasswordChange = (bool)_forcePasswordChange;
                }

                if (_passwordNeverExpires != null)
                {
                    addedUSer.PasswordNeverExpires = (bool)_passwordNeverExpires;
                }

                addedUSer.SetAdded();
            }

            // On update, only non-empty strings and non-null booleans overwrite the row, so a
            // field left out of the file keeps its stored value.
            if (currentMasterFile.Operation == Operation.Update && addedUSer != null)
            {
                if (!string.IsNullOrEmpty(_password))
                {
                    addedUSer.ABWPassword = _password;
                    addedUSer.ConfirmABWPassword = _password;
                    addedUSer.SetModified();
                }

                if (!string.IsNullOrEmpty(_domainInfo))
                {
                    addedUSer.DomainInfo = _domainInfo;
                    addedUSer.SetModified();
                }

                if (!string.IsNullOrEmpty(_tokenId))
                {
                    addedUSer.IdentityServicesInfo = _tokenId;
                    addedUSer.SetModified();
                }

                if (_forcePasswordChange != null)
                {
                    addedUSer.ForcePasswordChange = (bool)_forcePasswordChange;
                    addedUSer.SetModified();
                }

                if (_passwordNeverExpires != null)
                {
                    addedUSer.PasswordNeverExpires = (bool)_passwordNeverExpires;
                    addedUSer.SetModified();
                }
            }
        }
        catch
        {
            // Any failure in this method surfaces as a ParsingException that names the user.
            throw new ParsingException("Error creating the default security row for user: " + currentMasterFile.Id);
        }
    }

    private void SetRelation(IMasterFile currentMasterFile)
    {
        // Each related file whose name contains "Resource" supplies a client and resource ID. That
        // pair updates the dim value on the user link and is then used to derive role access
        // through that dim value.
        foreach (var rml in currentMasterFile.RelatedMasterFiles.Where(x => x.MasterFileName.Contains("Resource")))
        {
            var resourceId = rml.GetFieldValue<string>("ResourceId");
            var clientId = rml.GetFieldValue<string>("ClientId");

            GetUseCase().UpdateDimValueOnUserLink(GetDataCarrier(), clientId, currentMasterFile.Id, resourceId);
            _accessManipulator.Value.GetRoleAccessThroughDimValue(clientId, GetDataCarrier(), "CG", resourceId, rml.Id);
        }
    }
}
