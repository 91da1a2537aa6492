/*
 * Loads, validates and saves user master files against the aaguser table and its related tables.
 * UseCaseSelect reads the users and their detail, address, security, link and role rows into one
 * DataCarrier and links them by user id. MapToEntity copies the incoming fields onto the entity
 * and moves the password, domain, identity and password-flag fields into instance fields.
 * CallCustomRelationServices later uses those fields to build or update the security row, then
 * adds detail, resource-link and role rows. After a successful save, PostSave writes substitution
 * rules with direct SQL for every master file in the context.
 */
using System;
using System.Data;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Exceptions;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Service.AgressoServices.User;

internal sealed class UserService(CalvarenServiceContext ctx) :
    BaseMasterFileService<IUser, UserEntity>(ctx)
{
    /// <summary>
    /// The five fields below are set in MapToEntity and read in DefaultSecurity, so DefaultSecurity
    /// only sees correct values if MapToEntity ran last for the same master file. The nullable
    /// bools tell "field not supplied" (null) apart from an explicit false.
    /// </summary>
    private string _domainInfo;
    private bool? _forcePasswordChange;
    private string _formerPassword;
    private string _identityServicesInfo;
    private bool? _passwordNeverExpires;

    //Value Lazy should always be used to create the ACC interface
    //as creating it during variable declaration can fail depending
    //on the specific installation of ACC
    private readonly Lazy<IRoleAccess> _roleAccessResolver = ObjectFactory.CreateInstanceLazy<IRoleAccess>();

    /// <summary>
    /// A new role service is built on each access, sharing the same context and carrier.
    /// </summary>
    private UserRoleClientService UserRolesService => new(Ctx, CalvarenDataCarrier);
    protected internal override AddressService AddressService => new(Ctx, CalvarenDataCarrier, "*");


    /// <summary>
    /// The reads are in a fixed order because User_UserRoles takes role ids from the
    /// UserDetailEntity rows, so User_UserDetail must run before it.
    /// </summary>
    protected internal override DataCarrier UseCaseSelect(EntityQuery dataCarrier)
    {
        var osCarrier = new DataCarrier();

        FillMainEntity(dataCarrier, osCarrier);
        User_UserDetail(osCarrier);
        User_UserAccess(osCarrier);
        User_UserSec(osCarrier);
        User_UserLink(osCarrier);
        User_UserRoles(osCarrier);

        //Create Reltions
        osCarrier.AddRelation("aaguser", "user_id", "acruserlink", "user_id");
        // Addresses are tied to users through dim_value, which is the same column User_UserAccess
        // filters on.
        osCarrier.AddRelation("aaguser", "user_id", "aaguserdetail", "user_id");
        osCarrier.AddRelation("aaguser", "user_id", "agladdress", "dim_value");

        // Accepting changes marks every loaded row as unchanged, so rows read from the database
        // are not saved back as inserts.
        osCarrier.AcceptChanges();
        return osCarrier;
    }
    /// <summary>
    /// Checks the roles linked to this user and reports the ones dated outside today. This only
    /// runs when the master file has related RoleClient entries.
    /// </summary>
    protected internal override void BeforeHandleMasterfile(IMasterFile masterFile,
        UserEntity useCase)
    {
        base.BeforeHandleMasterfile(masterFile, useCase);

        if (!masterFile.RelatedMasterFiles.Any(y => y.MasterFileName.Contains("RoleClient")))
        {
            return;
        }

        // Roles are kept here when today lies outside their bounds: a role starting today or
        // ending today does not match, as boundary days are valid. Example: a role dated
        // from tomorrow to next year matches because DateFrom > today.
        var roles = CalvarenDataCarrier.GetEntities<RoleHeaderEntity>()
                                  .Where(x =>
                                             x.DateFrom > DateTime.Today ||
                                             x.DateTo < DateTime.Today);

        // A role referenced by this master file raises an error and is skipped. A role not
        // referenced has its detail row for this user removed instead.
        foreach (var role in roles)
        {
            if (masterFile.RelatedMasterFiles.Any(x =>
                x.MasterFileName.Contains("RoleClient") &&
                x.GetFieldValue<string>("RoleId") == role.RoleId))
            {
                Ctx.AddError("Due to UBW limitations, the link between user " + masterFile.Id + " and role " + role.RoleId + " must be removed from the excel or the role dates fixed in UBW." + Environment.NewLine +

                             $"The role dates ({role.DateFrom:yyyy/MM/dd} - {role.DateTo:yyyy/MM/dd}) " +
                             $"are outside the current date ({DateTime.Today:yyyy/MM/dd})");
                // Skipping here keeps the detail row, so the error is the only result for a
                // referenced out-of-date role.
                continue;
            }

            //removing the row  from dataCarrier, and it will add a row to delete on the dll
            CalvarenDataCarrier
                   .SelectOne<UserDetailEntity>($"user_id = '{masterFile.Id}' and role_id = '{role.RoleId}'")
                   ?.Remove();
        }
    }

    /// <summary>
    /// User Roles
    /// </summary>
    /// <param name="carrier"></param>
    private void User_UserRoles(DataCarrier carrier)
    {
        //alter the query to pass the roles as a filter and not only the user
        var rolesStr = carrier.GetEntities<UserDetailEntity>()
                              .Select(x => x.RoleId)
                              .Union(Ctx.MasterFiles.SelectMany(x => x.RelatedMasterFiles
                                                                      .Where(y => y.MasterFileName == "User_RoleClient"))
                                        .Select(x => x.GetFieldValue<string>("RoleId"))
                                        .Where(x => !string.IsNullOrEmpty(x)))
                              .Distinct()
                              .ToArray();

        // Each role id gets its own numbered parameter. For example, two roles give
        // "@role_id0,@role_id1". With no roles, "''" keeps the IN list valid, so it matches only a
        // role whose id is an empty string.
        string rolesFilter = rolesStr.Length == 0
                                 ? "''"
                                 : string.Join(",", rolesStr.Select((_, i) => "@role_id" + i));
        // Only the parameter names are built into the SQL text. The role id values are bound
        // through the loop below.
        string sqlStr = "SELECT * from aagrole WHERE role_id IN (" + rolesFilter + ")";
        var sql = new Sql(sqlStr);
        for (var i = 0; i < rolesStr.Length; i++)
            sql["role_id" + i] = rolesStr[i] ?? string.Empty;

        // The table is created before Read, so rows land in a typed RoleHeaderEntity table named
        // aagrole.
        carrier.CreateTable<RoleHeaderEntity>();
        DatabaseContext.Current.Read(sql, carrier, "aagrole");
    }

    /// <summary>
    /// User link
    /// </summary>
    /// <param name="carrier"></param>
    private void User_UserLink(DataCarrier carrier)
    {
        // Link rows are loaded with the same id filter as the main user query. This filter comes
        // from GetIdFilter.
        var eqUserLink = new EntityQuery(typeof(UserLinkEntity));
        eqUserLink.AddFilter("user_id", BinOpType.Eql, GetIdFilter());
        var eqaUserLink = new EntityQueryAdapter(eqUserLink);

        carrier.CreateTable<UserLinkEntity>();
        DatabaseContext.Current.Read(eqaUserLink.CreateQuery(), carrier, "acruserlink");
    }

    /// <summary>
    /// Address
    /// </summary>
    /// <param name="carrier"></param>
    private void User_UserAccess(DataCarrier carrier)
    {
        // Addresses are selected by dim_value, not by user_id, using the same id filter.
        var eqUserAccess = new EntityQuery(typeof(AddressEntity));
        eqUserAccess.AddFilter("dim_value", BinOpType.Eql, GetIdFilter());
        var eqaUserAccess = new EntityQueryAdapter(eqUserAccess);

        carrier.CreateTable<AddressEntity>();
        DatabaseContext.Current.Read(eqaUserAccess.CreateQuery(), carrier, "agladdress");
    }

    /// <summary>
    /// UserDetail
    /// </summary>
    /// <param name="carrier"></param>
    private void User_UserDetail(DataCarrier carrier)
    {
        // Detail rows hold the user's roles. User_UserRoles and BeforeHandleMasterfile both depend
        // on these rows being loaded.
        var eqUserDetail = new EntityQuery(typeof(UserDetailEntity));
        eqUserDetail.AddFilter("user_id", BinOpType.Eql, GetIdFilter());
        var eqaUserDetail = new EntityQueryAdapter(eqUserDetail);

        carrier.CreateTable<UserDetailEntity>();
        DatabaseContext.Current.Read(eqaUserDetail.CreateQuery(), carrier, "aaguserdetail");
    }


    /// <summary>
    /// User
    /// </summary>
    /// <param name="dataCarrier"></param>
    /// <param name="carrier"></param>
    private static void FillMainEntity(EntityQuery dataCarrier,
        DataCarrier carrier)
    {
        // Unlike the related tables, the user rows use the query passed in by the caller, not a
        // freshly built filter.
        var eqaUser = new EntityQueryAdapter(dataCarrier);

        carrier.CreateTable<UserEntity>();
        DatabaseContext.Current.Read(eqaUser.CreateQuery(), carrier, "aaguser");
    }

    private void User_UserSec(DataCarrier carrier)
    {
        // Security rows loaded here are the ones DefaultSecurity finds and updates for existing
        // users.
        var eqUsec = new EntityQuery(typeof(UsersecEntity));
        eqUsec.AddFilter("user_id", BinOpType.Eql, GetIdFilter());
        var eqaUsec = new EntityQueryAdapter(eqUsec);

        carrier.CreateTable<UsersecEntity>();
        DatabaseContext.Current.Read(eqaUsec.CreateQuery(), carrier, "aagusersec");
    }

    /// <summary>
    /// Only users with a non-empty default client are checked. A failure adds an error but still
    /// continues to the base check.
    /// </summary>
    protected internal override bool BeforeSave()
    {
        foreach (var userEntity in CalvarenDataCarrier.GetEntities<UserEntity>()
                                                 .Where(x =>
                                                            !string.IsNullOrEmpty(x.DefClient)))
        {
            if (!UseCaseValidateField(userEntity, "def_client"))
            {
                // The message uses the current master file's id, not the id on the entity being
                // checked.
                Ctx.AddError(CurrentMasterFile.Id + ": " + "Invalid default client " + userEntity.DefClient +
                             ". Make sure that is defined in the \"Role and client\" tab");
            }
        }

        return base.BeforeSave();
    }
    /// <summary>
    /// Substitution rules are written straight to the database, so they are created only after the
    /// main save reports success.
    /// </summary>
    protected internal override bool PostSave(bool success)
    {
        if (success)
            NotificationsAndSubstitutionRelation();

        return base.PostSave(success);
    }

    /// <summary>
    /// The steps run in a fixed order: default detail row, security row, resource links, then role
    /// relations.
    /// </summary>
    protected internal override void CallCustomRelationServices(IMasterFile masterFile, UserEntity useCase)
    {
        CreateUserDetailWhenInsert(masterFile);

        DefaultSecurity(masterFile);

        UpdateUserRoleIfProvided(masterFile);

        UserRolesService.SetRelations(masterFile, useCase);
    }

    private void CreateUserDetailWhenInsert(IMasterFile masterFile)
    {
        // A default detail row is added only for a new user sent with no RoleClient rows. When
        // role rows are supplied, they provide the detail rows instead.
        if (masterFile.Operation != Operation.Insert) return;

        if (masterFile.RelatedMasterFiles.Any(x =>
            x.MasterFileName.Contains("RoleClient")))
        {
            return;
        }

        UseCase.AddUserDetailRow(
            CalvarenDataCarrier,
            Ctx.Client,
            string.Empty,
            true,
            masterFile.Id,
            "N");
    }
    /// <summary>
    /// The select query filters aaguser by the same id filter used for the related tables.
    /// </summary>
    protected internal override EntityQuery GetSelectQuery()
    {
        var eqUser = new EntityQuery(typeof(UserEntity));

        eqUser.AddFilter("user_id", BinOpType.Eql, GetIdFilter());
        return eqUser;
    }

    /// <summary>
    /// The temp-table filter matches exactly one user id, the id of the given master file.
    /// </summary>
    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        return new TempTableQuery().AppendExpression("user_id",
                                                     TempTableOperator.Eql,
                                                     masterFile.Id);
    }

    /// <summary>
    /// Copies one master file onto the entity. Fields the entity cannot hold directly are stored in
    /// instance fields and removed before the generic mapping.
    /// </summary>
    protected internal override void MapToEntity(IMasterFile masterFile, UserEntity useCase)
    {
        // These are reset for every master file so a password, domain, Unit4 id or flag from the
        // previous user is not reused.
        _formerPassword = string.Empty;
        _domainInfo = string.Empty;
        _identityServicesInfo = null;
        _forcePasswordChange = null;
        _passwordNeverExpires = null;

        // Any lowercase letter rejects the id and mapping stops, leaving the entity unmapped. For
        // example, "JDOE1" passes (digits are not lowercase), while "jDoe1" fails.
        if (CurrentMasterFile.Id.Any(char.IsLower))
        {
            Ctx.AddError(CurrentMasterFile.Id + ": User Id field must be in uppercase");
            return;
        }

        // User id and both dates are set here, before the generic mapping below runs.
        SetAndValidateIfValueIsDifferent(useCase,
                                         masterFile,
                                         "UserId",
                                         "user_id");

        SetAndValidateIfValueIsDifferent(useCase,
                                         masterFile,
                                         "DateTo",
                                         "date_to");

        SetAndValidateIfValueIsDifferent(useCase,
                                         masterFile,
                                         "DateFrom",
                                         "date_from");

        if (masterFile.FieldExists("ABWPassword"))
        {
            _formerPassword = masterFile.GetFieldValue<string>("ABWPassword");
            // Removing the field keeps the generic mapping from trying to write the password onto
            // the user entity.
            RemoveField(masterFile, "ABWPassword");
        }

        if (masterFile.FieldExists("DomainInfo"))
        {
            _domainInfo = masterFile.GetFieldValue<string>("DomainInfo");
            RemoveField(masterFile, "DomainInfo");
        }

        if (masterFile.FieldExists("Unit4Id"))
        {
            _identityServicesInfo = masterFile.GetFieldValue<string>("Unit4Id");
            RemoveField(masterFile, "Unit4Id");
        }

        if (masterFile.FieldExists("ForcePasswordChange"))
        {
            // GetFieldValue<bool> is used here, so a supplied field always yields a value. A false
            // value is still applied later, because HasValue is true.
            _forcePasswordChange = masterFile.GetFieldValue<bool>("ForcePasswordChange");
            RemoveField(masterFile, "ForcePasswordChange");
        }

        if (masterFile.FieldExists("PasswordNeverExpires"))
        {
            _passwordNeverExpires = masterFile.GetFieldValue<bool>("PasswordNeverExpires");
            RemoveField(masterFile, "PasswordNeverExpires");
        }

        if (masterFile.FieldExists("TimeFrom"))
        {
            string timeFrom = masterFile.GetFieldValue<string>("TimeFrom");
            // Colons are stripped before parsing: "08:30" becomes "0830", which parses as 830. A
            // value that does not parse, such as "8h30", leaves TimeFrom unchanged. The field is
            // removed either way.
            if (!string.IsNullOrEmpty(timeFrom) && int.TryParse(timeFrom.Replace(":", ""), out var timeToInt))
                useCase.TimeFrom = timeToInt;

            RemoveField(masterFile, "TimeFrom");
        }

        if (masterFile.FieldExists("TimeTo"))
        {
            string timeTo = masterFile.GetFieldValue<string>("TimeTo");
            // The same rule applies here: "17:45" is stored as 1745.
            if (!string.IsNullOrEmpty(timeTo) && int.TryParse(timeTo.Replace(":", ""), out var timeFromInt))
                useCase.TimeTo = timeFromInt;

            RemoveField(masterFile, "TimeTo");
        }

        //Copy value from origin field to duplicated field
        useCase.WorkFlow = useCase.WorkFlowFlag;
        // These copies are made before MapEntityFromMasterFile, so a value the mapping sets on a
        // duplicated field replaces the copy.
        useCase.Administrator = useCase.AdministratorFlag;
        useCase.MenuAccess = useCase.MenuAccessFlag;

        MapEntityFromMasterFile(useCase, masterFile);

        //Just in case if the user_id isn't being set automatically.
        useCase.UserId = useCase.UserId;
    }

    /// <summary>
    /// Creates an entry on the aagusersec table, making the user able to authenticate to Agresso
    /// </summary>
    /// <param name="masterFile">The user</param>
    /// <exception cref="AbwException"></exception>
    private void DefaultSecurity(IMasterFile masterFile)
    {
        // Any failure in this block, including one from AddDefaultSecurityRow, is replaced by an
        // AbwException naming the user.
        try
        {
            //create a default user security row for this user
            if (masterFile.Operation == Operation.Insert)
                UseCase.AddDefaultSecurityRow(CalvarenDataCarrier, masterFile.Id);

            // The security row is matched on user id ignoring case. The insert branch then writes
            // the exact master file id back onto the row.
            var userSecRow = CalvarenDataCarrier
                             .GetEntities<UsersecEntity>()
                             .FirstOrDefault(x =>
                                                 string.Equals(x.UserId,
                                                               masterFile.Id,
                                                               StringComparison.CurrentCultureIgnoreCase));

            // For a new user, every captured value is written. Empty password and domain strings
            // are written too, but the identity value is written only when it is not empty.
            if (masterFile.Operation == Operation.Insert && userSecRow is not null)
            {
                userSecRow.UserId = masterFile.Id;
                userSecRow.UserStamp = AppContext.Session.UserId;
                userSecRow.Variant = 4;
                userSecRow.DomainInfo = _domainInfo;
                userSecRow.ABWPassword = _formerPassword;
                if (!string.IsNullOrEmpty(_identityServicesInfo))
                    userSecRow.IdentityServicesInfo = _identityServicesInfo;

                userSecRow.ConfirmABWPassword = _formerPassword;
                if (_forcePasswordChange.HasValue)
                    userSecRow.ForcePasswordChange = _forcePasswordChange.Value;

                if (_passwordNeverExpires.HasValue)
                    userSecRow.PasswordNeverExpires = _passwordNeverExpires.Value;

                // The row is marked as added, so the save inserts it even if the lookup found an
                // existing row.
                userSecRow.SetAdded();
            }

            // For an existing user, only values that were supplied change the row. An empty
            // password or domain leaves the stored value in place.
            if (masterFile.Operation == Operation.Update && userSecRow is not null)
            {
                if (!string.IsNullOrEmpty(_formerPassword))
                {
                    userSecRow.ABWPassword = _formerPassword;
                    userSecRow.ConfirmABWPassword = _formerPassword;
                    userSecRow.SetModified();
                }

                if (!string.IsNullOrEmpty(_domainInfo))
                {
                    userSecRow.DomainInfo = _domainInfo;
                    userSecRow.SetModified();
                }

                if (!string.IsNullOrEmpty(_identityServicesInfo))
                {
                    userSecRow.IdentityServicesInfo = _identityServicesInfo;
                    userSecRow.SetModified();
                }

                if (_forcePasswordChange.HasValue)
                {
                    userSecRow.ForcePasswordChange = _forcePasswordChange.Value;
                    userSecRow.SetModified();
                }

                if (_passwordNeverExpires.HasValue)
                {
                    userSecRow.PasswordNeverExpires = _passwordNeverExpires.Value;
                    userSecRow.SetModified();
                }
            }
        }
        catch
        {
            throw new AbwException("Error creating the default security row for user: " + masterFile.Id);
        }
    }

    private void UpdateUserRoleIfProvided(IMasterFile masterFile)
    {
        // Each related entry whose name contains "Resource" gives a ResourceId and ClientId pair.
        // That pair updates the dimension value on the user's link row.
        foreach (var userRole in masterFile.RelatedMasterFiles.Where(x =>
                                                                         x.MasterFileName.Contains(
                                                                             "Resource")))
        {
            var dimension = userRole.GetFieldValue<string>("ResourceId");
            var ubwClient = userRole.GetFieldValue<string>("ClientId");

            UseCase.UpdateDimValueOnUserLink(CalvarenDataCarrier, ubwClient, masterFile.Id, dimension);

            //in case not yet, needs to give/update the access level to the user
            _roleAccessResolver.Value.GetRoleAccessThroughDimValue(ubwClient,
                                                                   CalvarenDataCarrier,
                                                                   "CG",
                                                                   dimension,
                                                                   userRole.Id);
        }
    }

    /// <summary>
    /// Step 01: Create Notification Row
    /// Step 02: Create Notification Rule
    /// Step 03: Notification rule exclusion or notification rule inclusion
    /// </summary>
    private void NotificationsAndSubstitutionRelation()
    {
        // Every master file in the context is processed, not only the current one.
        foreach (IMasterFile masterFile in Ctx.MasterFiles)
        {
            #region Step 01  Create Notification Row

            const string INSERT = "INSERT INTO awfsubstrule ";

            // Inserts the header rule with sequence 1 for this master file, stamped with today's
            // date and the session user.
            void InsertSubstruleRule()
            {
                var sqlString = (Sql)INSERT;
                sqlString.Append("(attribute_id,bflag,client,last_update,recipient,rel_attr_id,sequence_no,user_id,wf_user_id) ");
                sqlString.Append("VALUES ");
                sqlString.Append("('',2048, '" + Ctx.Client + "', @last_update,");
                sqlString.Append(" '', '', 1, @user_id, @wf_user_id)");
                sqlString["last_update"] = TDate.Today;
                sqlString["user_id"] = AppContext.Current.Session.UserId;
                string userId = masterFile.Id;
                sqlString["wf_user_id"] = userId;
                DatabaseContext.Current.Execute(sqlString);
            }

            #endregion

            #region Step 02 Create Notification Rule

            void InsertSubstruleDetailRule(int sequenceNumber, string? userId, string? includeUser)
            {
                // Replacing "rule " in "INSERT INTO awfsubstrule " gives "INSERT INTO
                // awfsubstruledetail ", so both inserts share one prefix.
                var sqlString = (Sql)INSERT.Replace("rule ", "ruledetail ");
                sqlString.Append("(client,exclude_user,include_user,last_update,sequence_no,user_id,wf_user_id) ");
                sqlString.Append("VALUES ");
                sqlString.Append("('" + Ctx.Client + "','', @include_user, @last_update," +
                                 $"{sequenceNumber}, @user_id, @wf_user_id)");
                sqlString["include_user"] = includeUser ?? string.Empty;
                sqlString["last_update"] = TDate.Today;
                sqlString["user_id"] = AppContext.Current.Session.UserId;
                // The detail row's wf_user_id is the related substitute entry's id. The header
                // rule uses the master file id instead.
                sqlString["wf_user_id"] = userId;
                DatabaseContext.Current.Execute(sqlString);
            }

            #endregion


            string[] formerUsers = GetFormerUsers(masterFile);
            bool isIncludeNotEmpty = formerUsers.Any();

            // When earlier substitutes or a header rule exist, the detail rows reuse the highest
            // sequence_no already stored. Otherwise -1 is only a placeholder until a header is
            // created.
            bool addSequence = isIncludeNotEmpty || NotificationRuleExists(masterFile);
            int sequenceNo = addSequence
                                 ? GetSequence(masterFile)
                                 : -1;

            foreach (IRelatedMasterFile userRole in masterFile.RelatedMasterFiles.Where(x =>
                                                                                            x.MasterFileName
                                                                                                .Contains("Substitute")))
            {
                string includeUser = userRole.GetFieldValue<string>("IncludeUser");

                // Substitutes already stored for this user are skipped, so running the same data
                // again adds no duplicates. The match is case-sensitive.
                if (!formerUsers.Contains(includeUser))
                {
                    // The first new substitute of a user with no rule creates the header once. For
                    // example, new substitutes A and B give one header and two detail rows, all
                    // with sequence 1.
                    if (!addSequence)
                    {
                        InsertSubstruleRule();
                        addSequence = true;
                        sequenceNo = 1;
                    }

                    InsertSubstruleDetailRule(sequenceNo,
                                              userRole.Id,
                                              userRole.GetFieldValue<string>("IncludeUser"));
                }
            }
        }
    }

    private int GetSequence(IMasterFile masterFile)
    {
        // The switch has only a discard arm, so the query is always the MAX(sequence_no) lookup
        // for this client and user.
        string sqlDuplicate =
            masterFile switch
            {
                _ => "SELECT MAX(sequence_no) FROM awfsubstrule WHERE client = '" + Ctx.Client +
                     "' AND wf_user_id = @wf_user_id"
            };

        var formerSeqNoSql = new Sql(sqlDuplicate);
        formerSeqNoSql["wf_user_id"] = masterFile.Id;
        return DatabaseContext.Current.ReadValue(formerSeqNoSql).GetInt();
    }

    /// <summary>
    /// Returns the include_user values already stored in awfsubstruledetail for this client and
    /// user. Each value is read by casting the column to string.
    /// </summary>
    private string[] GetFormerUsers(IMasterFile masterFile)
    {
        using var table = new DataTable();

        table.Columns.Add("include_user");
        var sql = new Sql("SELECT include_user FROM awfsubstruledetail WHERE client = '" + Ctx.Client +
                          "' AND wf_user_id = @wf_user_id");
        sql["wf_user_id"] = masterFile.Id;

        DatabaseContext.Current.Read(sql, table);

        return table.Rows.Cast<DataRow>().Select(row => (string)row["include_user"]).ToArray();
    }

    /// <summary>
    /// A count above zero means at least one substitution rule header already exists for this
    /// client and user.
    /// </summary>
    private bool NotificationRuleExists(IMasterFile masterFile)
    {
        var sqlDuplicate = new Sql("SELECT COUNT(*) FROM awfsubstrule WHERE client = '" + Ctx.Client +
                                   "' AND wf_user_id = @wf_user_id");
        sqlDuplicate["wf_user_id"] = masterFile.Id;

        return DatabaseContext.Current.ReadValue(sqlDuplicate).GetInt() > 0;
    }
}
