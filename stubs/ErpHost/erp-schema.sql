-- Stand-in for the ERP's database (see README): the ERP tables the plug-in reads and writes, with the
-- columns its SQL names, and a little seed data (one client, one user, a few attributes with values and
-- relations). Types follow the ERP's SQL Server conventions; the stand-in runs this file on SQLite.

-- Companies, users, menus, titles, system values
CREATE TABLE acrclient (
    client          VARCHAR(25) NOT NULL PRIMARY KEY,
    client_name     VARCHAR(255) NOT NULL DEFAULT '',
    sys_setup_code  VARCHAR(25) NOT NULL DEFAULT '',
    language        VARCHAR(2) NOT NULL DEFAULT 'EN',
    leg_act_cli     VARCHAR(25) NOT NULL DEFAULT '',
    cur_client      VARCHAR(25) NOT NULL DEFAULT '',
    pay_client      VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aaguser (
    user_id         VARCHAR(25) NOT NULL PRIMARY KEY,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    language        VARCHAR(2) NOT NULL DEFAULT 'EN',
    status          CHAR(1) NOT NULL DEFAULT 'N'
);
CREATE TABLE aagrole (
    role_id         VARCHAR(25) NOT NULL PRIMARY KEY,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    usertype        VARCHAR(2) NOT NULL DEFAULT '',
    date_to         DATETIME,
    user_id         VARCHAR(25) NOT NULL DEFAULT '',
    last_update     DATETIME
);
CREATE TABLE asysmenu (
    menu_id         VARCHAR(25) NOT NULL PRIMARY KEY,
    func_id         INT NOT NULL,
    func_name       VARCHAR(25) NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    tree_type       INT NOT NULL DEFAULT 2
);
CREATE TABLE aagvireportvariants (
    func_id         INT NOT NULL,
    variant         INT NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (func_id, variant)
);
CREATE TABLE asystitlesen (
    title_no        INT NOT NULL PRIMARY KEY,
    title           VARCHAR(255) NOT NULL
);
CREATE TABLE asysvaluelist (
    name            VARCHAR(50) NOT NULL,
    description1    VARCHAR(50) NOT NULL,
    title_no        INT NOT NULL,
    sequence_no     INT NOT NULL,
    PRIMARY KEY (name, description1)
);
CREATE TABLE aagsysvalues (
    name            VARCHAR(50) NOT NULL,
    sys_setup_code  VARCHAR(25) NOT NULL,
    sequence_no     INT NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    number1         INT NOT NULL DEFAULT 0,
    text1           VARCHAR(255) NOT NULL DEFAULT '',
    number2         INT NOT NULL DEFAULT 0,
    text2           VARCHAR(255) NOT NULL DEFAULT '',
    number3         INT NOT NULL DEFAULT 0,
    text3           VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (name, sys_setup_code, sequence_no)
);
CREATE TABLE asysparameter (
    name            VARCHAR(50) NOT NULL,
    sys_setup_code  VARCHAR(25) NOT NULL DEFAULT '',
    value           VARCHAR(255),
    on_flag         INT NOT NULL DEFAULT 0,
    PRIMARY KEY (name, sys_setup_code)
);
CREATE TABLE aagparameter (
    name            VARCHAR(50) NOT NULL,
    sys_setup_code  VARCHAR(25) NOT NULL DEFAULT '',
    client          VARCHAR(25) NOT NULL DEFAULT '',
    value           VARCHAR(255),
    on_flag         INT NOT NULL DEFAULT 0,
    PRIMARY KEY (name, sys_setup_code, client)
);

-- Attributes (dimensions), their values, descriptions, relations and relation values
CREATE TABLE agldimension (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    att_name        VARCHAR(25) NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    maintenance     CHAR(1) NOT NULL DEFAULT '',
    dim_position    VARCHAR(4) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0,
    data_type       CHAR(1) NOT NULL DEFAULT 'A',
    data_length     INT NOT NULL DEFAULT 25,
    period_type     CHAR(1) NOT NULL DEFAULT '0',
    rel_attr_id     VARCHAR(4) NOT NULL DEFAULT '',
    dim_v1_txt      VARCHAR(255) NOT NULL DEFAULT '',
    doc_library     VARCHAR(25) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id)
);
CREATE TABLE agldimvalue (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    dim_value       VARCHAR(25) NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    period_from     INT NOT NULL DEFAULT 0,
    period_to       INT NOT NULL DEFAULT 209999,
    rel_value       VARCHAR(25) NOT NULL DEFAULT '',
    last_update     DATETIME,
    user_id         VARCHAR(25) NOT NULL DEFAULT '',
    wf_state        VARCHAR(2) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id, dim_value)
);
CREATE TABLE agldescription (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    dim_value       VARCHAR(25) NOT NULL,
    language        VARCHAR(2) NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id, dim_value, language)
);
CREATE TABLE aglrelation (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    rel_attr_id     VARCHAR(4) NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    required        CHAR(1) NOT NULL DEFAULT '',
    flag            CHAR(1) NOT NULL DEFAULT '',
    percent_set     INT NOT NULL DEFAULT 0,
    duplicates      INT NOT NULL DEFAULT 0,
    dim_v1_txt      VARCHAR(255) NOT NULL DEFAULT '',
    period_id       VARCHAR(1) NOT NULL DEFAULT 'N',
    sort_order      INT NOT NULL DEFAULT 0,
    bflag           INT NOT NULL DEFAULT 0,
    maintenance     CHAR(1) NOT NULL DEFAULT '',
    module          VARCHAR(4) NOT NULL DEFAULT '',
    rel_grp         VARCHAR(25) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id, rel_attr_id)
);
CREATE TABLE aglrelvalue (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    att_value       VARCHAR(25) NOT NULL,
    rel_attr_id     VARCHAR(4) NOT NULL,
    rel_value       VARCHAR(25) NOT NULL,
    percentage      DECIMAL(28,8) NOT NULL DEFAULT 100,
    date_from       DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    date_to         DATETIME NOT NULL DEFAULT '2099-12-31 00:00:00',
    rel_id          VARCHAR(36) NOT NULL DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
    PRIMARY KEY (client, attribute_id, att_value, rel_attr_id, rel_value, date_from)
);
CREATE TABLE agladdress (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    dim_value       VARCHAR(25) NOT NULL,
    address_type    VARCHAR(1) NOT NULL DEFAULT '1',
    sequence_no     INT NOT NULL DEFAULT 0,
    address         VARCHAR(255) NOT NULL DEFAULT '',
    place           VARCHAR(50) NOT NULL DEFAULT '',
    province        VARCHAR(50) NOT NULL DEFAULT '',
    zip_code        VARCHAR(15) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id, dim_value, address_type, sequence_no)
);

-- Relation values kept by other modules (assets, resources, positions, articles)
CREATE TABLE aatrelvalue (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    asset_id        VARCHAR(25) NOT NULL,
    rel_attr_id     VARCHAR(4) NOT NULL,
    rel_value       VARCHAR(25) NOT NULL,
    percentage      DECIMAL(28,8) NOT NULL DEFAULT 100,
    date_from       DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    date_to         DATETIME NOT NULL DEFAULT '2099-12-31 00:00:00'
);
CREATE TABLE aatassetgroup (
    client          VARCHAR(25) NOT NULL,
    asset_group     VARCHAR(25) NOT NULL,
    at_attr_id      VARCHAR(4) NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, asset_group)
);
CREATE TABLE ahsrelvalue (
    client          VARCHAR(25) NOT NULL,
    resource_id     VARCHAR(25) NOT NULL,
    rel_attr_id     VARCHAR(4) NOT NULL,
    rel_value       VARCHAR(25) NOT NULL,
    percentage      DECIMAL(28,8) NOT NULL DEFAULT 100,
    date_from       DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    date_to         DATETIME NOT NULL DEFAULT '2099-12-31 00:00:00'
);
CREATE TABLE aprresourcepost (
    client          VARCHAR(25) NOT NULL,
    resource_id     VARCHAR(25) NOT NULL,
    post_id         VARCHAR(25) NOT NULL,
    sequence_ref    INT NOT NULL,
    date_from       DATETIME NOT NULL,
    date_to         DATETIME NOT NULL,
    PRIMARY KEY (client, sequence_ref)
);
CREATE TABLE aprposrelvalue (
    client          VARCHAR(25) NOT NULL,
    post_id         VARCHAR(25) NOT NULL DEFAULT '',
    resource_id     VARCHAR(25) NOT NULL DEFAULT '',
    sequence_ref    INT NOT NULL DEFAULT 0,
    sequence_no     INT NOT NULL DEFAULT 0,
    attribute_id    VARCHAR(4) NOT NULL DEFAULT '',
    rel_attr_id     VARCHAR(4) NOT NULL,
    rel_value       VARCHAR(25) NOT NULL,
    asset_id        VARCHAR(25) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0,
    percentage      DECIMAL(28,8) NOT NULL DEFAULT 100,
    date_from       DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    date_to         DATETIME NOT NULL DEFAULT '2099-12-31 00:00:00'
);
CREATE TABLE algarticle (
    client          VARCHAR(25) NOT NULL,
    article         VARCHAR(25) NOT NULL,
    article_id      INT NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (client, article)
);
CREATE TABLE algrelvalue (
    client          VARCHAR(25) NOT NULL,
    article_id      INT NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL DEFAULT '',
    rel_attr_id     VARCHAR(4) NOT NULL,
    rel_value       VARCHAR(25) NOT NULL,
    asset_id        VARCHAR(25) NOT NULL DEFAULT '',
    post_id         VARCHAR(25) NOT NULL DEFAULT '',
    resource_id     VARCHAR(25) NOT NULL DEFAULT '',
    percentage      DECIMAL(28,8) NOT NULL DEFAULT 100,
    date_from       DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    date_to         DATETIME NOT NULL DEFAULT '2099-12-31 00:00:00'
);

-- Suppliers (the Supplier master file's table)
CREATE TABLE asuheader (
    client          VARCHAR(25) NOT NULL,
    apar_id         VARCHAR(25) NOT NULL,
    apar_name       VARCHAR(255) NOT NULL DEFAULT '',
    short_name      VARCHAR(50) NOT NULL DEFAULT '',
    apar_gr_id      VARCHAR(25) NOT NULL DEFAULT '',
    main_apar_id    VARCHAR(25) NOT NULL DEFAULT '',
    ext_apar_ref    VARCHAR(100) NOT NULL DEFAULT '',
    customer_id     VARCHAR(25) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, apar_id)
);

-- Accounts, account rules and matrices
CREATE TABLE aglaccounts (
    client          VARCHAR(25) NOT NULL,
    account         VARCHAR(25) NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    account_type    VARCHAR(2) NOT NULL DEFAULT '',
    account_rule    INT NOT NULL DEFAULT 0,
    period_from     INT NOT NULL DEFAULT 0,
    period_to       INT NOT NULL DEFAULT 209999,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    article         VARCHAR(25) NOT NULL DEFAULT '',
    article_id      INT NOT NULL DEFAULT 0,
    PRIMARY KEY (client, account)
);
CREATE TABLE aglrules (
    client          VARCHAR(25) NOT NULL,
    account_rule    INT NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    att_1_id VARCHAR(4) NOT NULL DEFAULT '', dim_1 VARCHAR(25) NOT NULL DEFAULT '', dim_1_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_1 INT NOT NULL DEFAULT 0, rel_1_id VARCHAR(4) NOT NULL DEFAULT '',
    att_2_id VARCHAR(4) NOT NULL DEFAULT '', dim_2 VARCHAR(25) NOT NULL DEFAULT '', dim_2_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_2 INT NOT NULL DEFAULT 0, rel_2_id VARCHAR(4) NOT NULL DEFAULT '',
    att_3_id VARCHAR(4) NOT NULL DEFAULT '', dim_3 VARCHAR(25) NOT NULL DEFAULT '', dim_3_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_3 INT NOT NULL DEFAULT 0, rel_3_id VARCHAR(4) NOT NULL DEFAULT '',
    att_4_id VARCHAR(4) NOT NULL DEFAULT '', dim_4 VARCHAR(25) NOT NULL DEFAULT '', dim_4_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_4 INT NOT NULL DEFAULT 0, rel_4_id VARCHAR(4) NOT NULL DEFAULT '',
    att_5_id VARCHAR(4) NOT NULL DEFAULT '', dim_5 VARCHAR(25) NOT NULL DEFAULT '', dim_5_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_5 INT NOT NULL DEFAULT 0, rel_5_id VARCHAR(4) NOT NULL DEFAULT '',
    att_6_id VARCHAR(4) NOT NULL DEFAULT '', dim_6 VARCHAR(25) NOT NULL DEFAULT '', dim_6_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_6 INT NOT NULL DEFAULT 0, rel_6_id VARCHAR(4) NOT NULL DEFAULT '',
    att_7_id VARCHAR(4) NOT NULL DEFAULT '', dim_7 VARCHAR(25) NOT NULL DEFAULT '', dim_7_flag CHAR(1) NOT NULL DEFAULT '', matrix_id_7 INT NOT NULL DEFAULT 0, rel_7_id VARCHAR(4) NOT NULL DEFAULT '',
    PRIMARY KEY (client, account_rule)
);
CREATE TABLE agldefmatrix (
    client          VARCHAR(25) NOT NULL,
    matrix_id       INT NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    att_1_id VARCHAR(4) NOT NULL DEFAULT '', att_2_id VARCHAR(4) NOT NULL DEFAULT '',
    att_3_id VARCHAR(4) NOT NULL DEFAULT '', att_4_id VARCHAR(4) NOT NULL DEFAULT '',
    PRIMARY KEY (client, matrix_id)
);
CREATE TABLE agldefmatdet (
    client          VARCHAR(25) NOT NULL,
    matrix_id       INT NOT NULL,
    dim_value       VARCHAR(25) NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    att_val_from_1 VARCHAR(25) NOT NULL DEFAULT '', att_val_to_1 VARCHAR(25) NOT NULL DEFAULT '',
    att_val_from_2 VARCHAR(25) NOT NULL DEFAULT '', att_val_to_2 VARCHAR(25) NOT NULL DEFAULT '',
    att_val_from_3 VARCHAR(25) NOT NULL DEFAULT '', att_val_to_3 VARCHAR(25) NOT NULL DEFAULT '',
    att_val_from_4 VARCHAR(25) NOT NULL DEFAULT '', att_val_to_4 VARCHAR(25) NOT NULL DEFAULT ''
);

-- Flexi-fields
CREATE TABLE aagflexiheader (
    flexi_gr_id     VARCHAR(25) NOT NULL PRIMARY KEY,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    table_name      VARCHAR(50) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0,
    status          CHAR(1) NOT NULL DEFAULT 'N'
);
CREATE TABLE aagflexidetail (
    flexi_gr_id     VARCHAR(25) NOT NULL,
    column_name     VARCHAR(50) NOT NULL,
    sequence_no     INT NOT NULL DEFAULT 0,
    title           VARCHAR(255) NOT NULL DEFAULT '',
    data_type       VARCHAR(1) NOT NULL DEFAULT 'A',
    data_length     INT NOT NULL DEFAULT 25,
    attribute_id    VARCHAR(4) NOT NULL DEFAULT '',
    owner_column    VARCHAR(50) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0,
    PRIMARY KEY (flexi_gr_id, column_name)
);
CREATE TABLE acrflexiconnect (
    client          VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    flexi_gr_id     VARCHAR(25) NOT NULL,
    tab             INT NOT NULL DEFAULT 0,
    section         INT NOT NULL DEFAULT 0,
    section_name    VARCHAR(255) NOT NULL DEFAULT '',
    rule_id         INT NOT NULL DEFAULT 0,
    bflag           INT NOT NULL DEFAULT 0,
    menu_id         VARCHAR(25) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, attribute_id, flexi_gr_id)
);

-- Number series (autonumbering)
CREATE TABLE aagidheader (
    client          VARCHAR(25) NOT NULL,
    no_series_id    VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    manual_flag     INT NOT NULL DEFAULT 0,
    PRIMARY KEY (client, no_series_id)
);
CREATE TABLE aagiddetail (
    client          VARCHAR(25) NOT NULL,
    no_series_id    VARCHAR(25) NOT NULL,
    line_no         INT NOT NULL DEFAULT 0,
    next_no         INT NOT NULL DEFAULT 1,
    PRIMARY KEY (client, no_series_id, line_no)
);
CREATE TABLE aagidcountdet (
    client          VARCHAR(25) NOT NULL,
    no_series_id    VARCHAR(25) NOT NULL,
    line_no         INT NOT NULL DEFAULT 0,
    rel_value       VARCHAR(25) NOT NULL DEFAULT '',
    next_no         INT NOT NULL DEFAULT 1,
    PRIMARY KEY (client, no_series_id, line_no, rel_value)
);

-- Document archive
CREATE TABLE adslibrary (
    doc_library     VARCHAR(25) NOT NULL PRIMARY KEY,
    attribute_id    VARCHAR(4) NOT NULL DEFAULT ''
);
CREATE TABLE adsdocliblink (
    client          VARCHAR(25) NOT NULL,
    doc_library     VARCHAR(25) NOT NULL,
    PRIMARY KEY (client, doc_library)
);
CREATE TABLE adsdoctypehead (
    doc_library     VARCHAR(25) NOT NULL,
    doc_type        VARCHAR(25) NOT NULL,
    doc_key_id      VARCHAR(4) NOT NULL DEFAULT '',
    doc_key         VARCHAR(25) NOT NULL DEFAULT '',
    PRIMARY KEY (doc_library, doc_type)
);
CREATE TABLE adsdoctypedet (
    doc_library     VARCHAR(25) NOT NULL DEFAULT '',
    doc_type        VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    sequence_no     INT NOT NULL DEFAULT 0,
    default_value   VARCHAR(255) NOT NULL DEFAULT '',
    data_length     INT NOT NULL DEFAULT 25,
    doc_key_flag    INT NOT NULL DEFAULT 0,
    index_key_flag  INT NOT NULL DEFAULT 0,
    val_status      INT NOT NULL DEFAULT 0,
    data_type       VARCHAR(25) NOT NULL DEFAULT '',
    description     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (doc_type, attribute_id)
);

-- Workflow
CREATE TABLE awfelemtype (
    element_type    VARCHAR(25) NOT NULL PRIMARY KEY,
    attribute_id    VARCHAR(4) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0
);
CREATE TABLE asyselemtype (
    element_type    VARCHAR(25) NOT NULL PRIMARY KEY,
    attribute_id    VARCHAR(4) NOT NULL DEFAULT '',
    bflag           INT NOT NULL DEFAULT 0
);
CREATE TABLE awfprocelemtype (
    client          VARCHAR(25) NOT NULL,
    node_id         INT NOT NULL,
    version_no      INT NOT NULL,
    element_type    VARCHAR(25) NOT NULL
);
CREATE TABLE awfversion (
    client          VARCHAR(25) NOT NULL,
    node_id         INT NOT NULL,
    version_no      INT NOT NULL,
    active_flag     INT NOT NULL DEFAULT 0,
    PRIMARY KEY (client, node_id, version_no)
);
CREATE TABLE awfprocess (
    client          VARCHAR(25) NOT NULL,
    node_id         INT NOT NULL,
    version_no      INT NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N'
);

-- Documents whose counts the plug-in reads
CREATE TABLE atscostrates (
    client          VARCHAR(25) NOT NULL,
    resource_id     VARCHAR(25) NOT NULL DEFAULT '',
    date_from       DATETIME
);
CREATE TABLE apoheader (
    client          VARCHAR(25) NOT NULL,
    order_id        INT NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, order_id)
);
CREATE TABLE aporeqheader (
    client          VARCHAR(25) NOT NULL,
    order_id        INT NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, order_id)
);

-- Reports: report errors, report result files and their blobs
CREATE TABLE acrreperror (
    client          VARCHAR(25) NOT NULL,
    orderno         INT NOT NULL DEFAULT 0,
    error_no        INT NOT NULL,
    db_error_descr  VARCHAR(8000) NOT NULL DEFAULT ''
);
CREATE TABLE acrprintblob (
    blob_id         INT NOT NULL PRIMARY KEY,
    blob_size       INT NOT NULL DEFAULT 0,
    type            VARCHAR(1) NOT NULL DEFAULT '0',
    blob_image      IMAGE
);
CREATE TABLE acrrepfile (
    orderno         INT NOT NULL,
    sequence_no     INT NOT NULL,
    report_name     VARCHAR(25) NOT NULL,
    blob_id         INT NOT NULL,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    flag            INT NOT NULL DEFAULT 0,
    type            VARCHAR(1) NOT NULL DEFAULT 'R',
    user_id         VARCHAR(25) NOT NULL DEFAULT '',
    PRIMARY KEY (report_name, orderno, sequence_no)
);

-- The ERP's counters (next numbers), one row per counter and client
CREATE TABLE asyscounter (
    counter_name    VARCHAR(25) NOT NULL,
    client          VARCHAR(25) NOT NULL,
    last_value      INT NOT NULL DEFAULT 0,
    PRIMARY KEY (counter_name, client)
);

-- Seed data: one company, one user, a few attributes with values and relations
INSERT INTO acrclient (client, client_name, sys_setup_code, language, leg_act_cli, cur_client, pay_client)
VALUES ('EN', 'Demo company', 'EN', 'EN', 'EN', 'EN', 'EN');
INSERT INTO aaguser (user_id, description, language, status) VALUES ('SYSEN', 'System user', 'EN', 'N');
INSERT INTO aagrole (role_id, description, status, date_to) VALUES ('ADMIN', 'Administrators', 'N', '2099-12-31 00:00:00');

INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id)
VALUES ('EN', 'A0', 'ACCOUNT', 'Account', 'N', '1', 'A', 25, '');
INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id)
VALUES ('EN', 'C1', 'COSTC', 'Cost centre', 'N', '2', 'A', 25, '');
INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id, bflag)
VALUES ('EN', 'B0', 'PROJECT', 'Project', 'N', '3', 'A', 25, 'C1', 16);

INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'C1', '100', 'Administration', 'N');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'C1', '200', 'Sales', 'N');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'C1', '900', 'Closed unit', 'C');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status, rel_value) VALUES ('EN', 'B0', 'P1', 'First project', 'N', '100');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status, rel_value) VALUES ('EN', 'B0', 'P2', 'Second project', 'N', '200');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'A0', '1000', 'Cash', 'N');
INSERT INTO aglaccounts (client, account, description, account_type, period_from, period_to, status) VALUES ('EN', '1000', 'Cash', 'B', 0, 209999, 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id)
VALUES ('EN', 'A5', 'SUPPLIER', 'Supplier', 'N', '', 'A', 25, '');
INSERT INTO asuheader (client, apar_id, apar_name, short_name, apar_gr_id, status) VALUES ('EN', '10001', 'First supplier', 'FIRST', 'S1', 'N');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'A5', '10001', 'First supplier', 'N');

INSERT INTO aglrelation (client, attribute_id, rel_attr_id, description, status, required, flag, percent_set, duplicates, dim_v1_txt, period_id, sort_order)
VALUES ('EN', 'B0', 'C1', 'Project cost centre', 'N', 'M', '', 0, 0, '', 'N', 1);
INSERT INTO aglrelvalue (client, attribute_id, att_value, rel_attr_id, rel_value, percentage, date_from, date_to)
VALUES ('EN', 'B0', 'P1', 'C1', '100', 100, '1900-01-01 00:00:00', '2099-12-31 00:00:00');
INSERT INTO aglrelvalue (client, attribute_id, att_value, rel_attr_id, rel_value, percentage, date_from, date_to)
VALUES ('EN', 'B0', 'P2', 'C1', '200', 100, '1900-01-01 00:00:00', '2099-12-31 00:00:00');

INSERT INTO asystitlesen (title_no, title) VALUES (44922, '[NEW]');
INSERT INTO aagsysvalues (name, sys_setup_code, sequence_no, description, number1, text1) VALUES ('STATUS', 'EN', 1, 'Active', 0, 'N');
INSERT INTO aagsysvalues (name, sys_setup_code, sequence_no, description, number1, text1) VALUES ('STATUS', 'EN', 2, 'Closed', 0, 'C');

INSERT INTO asysmenu (menu_id, func_id, func_name, description) VALUES ('MFL04', 9004, 'CALVAREN04', 'Load master files');
INSERT INTO asysmenu (menu_id, func_id, func_name, description) VALUES ('MFL05', 9005, 'CALVAREN05', 'Generate master file workbook');
INSERT INTO aagvireportvariants (func_id, variant, description) VALUES (9004, 0, '<NONE>');

-- Report orders and their parameters (recorded by a report order, run by the report server)
CREATE TABLE acrrepord (
    orderno         INT NOT NULL PRIMARY KEY,
    report_name     VARCHAR(25) NOT NULL,
    variant         INT NOT NULL DEFAULT 0,
    client          VARCHAR(25) NOT NULL,
    user_id         VARCHAR(25) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N'
);
CREATE TABLE acrrepordpar (
    orderno         INT NOT NULL,
    param_name      VARCHAR(50) NOT NULL,
    param_value     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (orderno, param_name)
);

-- The object menu of the plug-in's master files and the users' rights on its entries (C=2, R=1, U=4, D=8)
ALTER TABLE asysmenu ADD COLUMN module VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE asysmenu ADD COLUMN parent_menu_id VARCHAR(25) NOT NULL DEFAULT '';
CREATE TABLE asysuseraccess (
    user_id         VARCHAR(25) NOT NULL,
    client          VARCHAR(25) NOT NULL,
    tree_type       INT NOT NULL,
    menu_id         VARCHAR(25) NOT NULL,
    rights          INT NOT NULL DEFAULT 0,
    PRIMARY KEY (user_id, client, tree_type, menu_id)
);
INSERT INTO asysmenu (menu_id, func_id, func_name, description) VALUES ('MFL06', 9006, 'CALVAREN06', 'Install or delete a custom master-file definition');
INSERT INTO asysmenu (menu_id, func_id, func_name, description) VALUES ('MFL07', 9007, 'CALVAREN07', 'Setup check between clients');
INSERT INTO asysmenu (menu_id, func_id, func_name, description, tree_type, module, parent_menu_id) VALUES ('CALVAREN1110', 9110, 'CALVAREN1110', 'Account', 1, 'CALVAREN', 'CALVAREN1100');
INSERT INTO asysmenu (menu_id, func_id, func_name, description, tree_type, module, parent_menu_id) VALUES ('CALVAREN1480', 9480, 'CALVAREN1480', 'Supplier', 1, 'CALVAREN', 'CALVAREN1100');
INSERT INTO asysuseraccess (user_id, client, tree_type, menu_id, rights) VALUES ('SYSEN', 'EN', 1, 'CALVAREN1110', 15);
INSERT INTO asysuseraccess (user_id, client, tree_type, menu_id, rights) VALUES ('SYSEN', 'EN', 1, 'CALVAREN1480', 15);

-- Lookups of the CALVAREN service (system values, parameters, setup, asset groups, document archive,
-- flexi-fields, account rules, matrices, employments) and their seed data
CREATE TABLE asyssetup (
    name            VARCHAR(25) NOT NULL PRIMARY KEY,
    number3         INT NOT NULL DEFAULT 0,
    text3           VARCHAR(255) NOT NULL DEFAULT ''
);
INSERT INTO asyssetup (name, number3, text3) VALUES ('BASE_VERSION', 3, '700 SP3');
INSERT INTO asystitlesen (title_no, title) VALUES (1, 'Yes');
INSERT INTO asystitlesen (title_no, title) VALUES (2, 'No');
INSERT INTO asysvaluelist (name, description1, title_no, sequence_no) VALUES ('YESNO', '1', 1, 1);
INSERT INTO asysvaluelist (name, description1, title_no, sequence_no) VALUES ('YESNO', '0', 2, 2);
INSERT INTO asysparameter (name, sys_setup_code, value, on_flag) VALUES ('DECIMALS', '', '2', 1);
INSERT INTO asysparameter (name, sys_setup_code, value, on_flag) VALUES ('USE_PROJECT', '', NULL, 0);
INSERT INTO aagparameter (name, sys_setup_code, client, value, on_flag) VALUES ('USE_PROJECT', 'EN', 'EN', 'Y', 1);
INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id)
VALUES ('EN', 'F1', 'ASSET', 'Asset', 'N', '', 'A', 25, '');
INSERT INTO aatassetgroup (client, asset_group, at_attr_id, status) VALUES ('EN', 'MACH', 'F1', 'N');
INSERT INTO adsdoctypehead (doc_library, doc_type, doc_key_id) VALUES ('EN', 'INV', 'B0');
INSERT INTO adsdoctypedet (doc_library, doc_type, attribute_id, sequence_no, default_value, data_length, doc_key_flag, index_key_flag, val_status)
VALUES ('EN', 'INV', 'C1', 1, '', 25, 1, 0, 3);
INSERT INTO adsdoctypedet (doc_library, doc_type, attribute_id, sequence_no, default_value, data_length, doc_key_flag, index_key_flag, val_status)
VALUES ('EN', 'INV', 'B0', 2, '', 25, 0, 0, 0);
-- The project flexi group's value table, with the column its flexi definition names
CREATE TABLE afxprjinfo (
    client                  VARCHAR(25) NOT NULL,
    attribute_id            VARCHAR(4) NOT NULL,
    dim_value               VARCHAR(25) NOT NULL,
    line_no                 INT NOT NULL DEFAULT 0,
    remark                  VARCHAR(50) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id, dim_value, line_no)
);
INSERT INTO aagflexiheader (flexi_gr_id, description, table_name, bflag, status) VALUES ('PRJINFO', 'Project information', 'afxprjinfo', 0, 'N');
INSERT INTO aagflexidetail (flexi_gr_id, column_name, sequence_no, title, data_type, data_length, attribute_id, owner_column, bflag)
VALUES ('PRJINFO', 'remark', 1, 'Remark', 'A', 50, '', 'dim_value', 1);
INSERT INTO acrflexiconnect (client, attribute_id, flexi_gr_id, tab, section, section_name, menu_id, status)
VALUES ('EN', 'B0', 'PRJINFO', 1, 1, 'Information', 'B0EN01', 'N');
-- A second client 'E2' with the same attributes and flexi groups that differ (mandatory there, another section
-- name, one more group), for CALVAREN07's comparison of two clients
INSERT INTO acrclient (client, client_name, sys_setup_code, language, leg_act_cli, cur_client, pay_client)
VALUES ('E2', 'Second company', 'EN', 'EN', 'E2', 'E2', 'E2');
INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id)
SELECT 'E2', attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id FROM agldimension
WHERE client = 'EN' AND attribute_id IN ('B0', 'C1');
INSERT INTO acrflexiconnect (client, attribute_id, flexi_gr_id, tab, section, section_name, bflag, menu_id, status)
VALUES ('E2', 'B0', 'PRJINFO', 1, 1, 'Project details', 1, 'B0E201', 'N');
INSERT INTO acrflexiconnect (client, attribute_id, flexi_gr_id, tab, section, section_name, menu_id, status)
VALUES ('E2', 'B0', 'RESINFO', 1, 2, 'Resource', 'B0E201', 'N');
INSERT INTO aglaccounts (client, account, description, account_type, account_rule, period_from, period_to, status)
VALUES ('EN', '3000', 'Sales', 'P', 1, 0, 209999, 'N');
INSERT INTO aglrules (client, account_rule, description, status, att_1_id, dim_1_flag, att_2_id, dim_2_flag, matrix_id_2, rel_2_id,
    dim_3_flag, dim_4_flag, dim_5_flag, dim_6_flag, dim_7_flag)
VALUES ('EN', 1, 'Cost centre required', 'N', 'C1', 'M', 'B0', 'O', 1, 'C1', 'N', 'N', 'N', 'N', 'N');
INSERT INTO agldefmatrix (client, matrix_id, attribute_id, att_1_id) VALUES ('EN', 1, 'B0', 'C1');
INSERT INTO agldefmatdet (client, matrix_id, dim_value, status, att_val_from_1, att_val_to_1) VALUES ('EN', 1, 'P1', 'N', '100', '199');
INSERT INTO aprresourcepost (client, resource_id, post_id, sequence_ref, date_from, date_to)
VALUES ('EN', 'R1', 'POST1', 1, '2020-01-01 00:00:00', '2099-12-31 00:00:00');
INSERT INTO aprposrelvalue (client, post_id, resource_id, sequence_ref, sequence_no, rel_attr_id, rel_value, date_from, date_to)
VALUES ('EN', 'POST1', 'R1', 1, 1, 'C1', '100', '2020-01-01 00:00:00', '2099-12-31 00:00:00');

-- Tables and columns read by the master-file definitions (002_CALVAREN/Definitions: their select queries
-- and the DB names of their fields) that the statements above do not create. Added with the definitions;
-- when one of these columns is added to its CREATE TABLE above, drop its ALTER line here.
CREATE TABLE acuheader (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    apar_id                 VARCHAR(25) NOT NULL DEFAULT '',
    apar_name               VARCHAR(255) NOT NULL DEFAULT '',
    short_name              VARCHAR(10) NOT NULL DEFAULT '',
    apar_gr_id              VARCHAR(2) NOT NULL DEFAULT '',
    main_apar_id            VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE acugrparid (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    apar_gr_id              VARCHAR(2) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT ''
);
CREATE TABLE asugrparid (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    apar_gr_id              VARCHAR(2) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT ''
);
CREATE TABLE acufactor (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    factor_short            VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    apar_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE asufactor (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    factor_short            VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    apar_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE acrexchrates (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    cur_type                VARCHAR(25) NOT NULL DEFAULT '',
    currency                VARCHAR(25) NOT NULL DEFAULT '',
    date_from               DATETIME,
    date_to                 DATETIME,
    reg_rate                DECIMAL(28,8) NOT NULL DEFAULT 0,
    rate_exp                INT NOT NULL DEFAULT 0,
    cur_unit                INT NOT NULL DEFAULT 0,
    exch_rate               DECIMAL(28,8) NOT NULL DEFAULT 0
);
CREATE TABLE acrcurrcodes (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    currency                VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    cur_unit                INT NOT NULL DEFAULT 1,
    PRIMARY KEY (client, currency)
);
CREATE TABLE ahsbalance (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    value_id                VARCHAR(25) NOT NULL DEFAULT '',
    date_from               DATETIME,
    date_to                 DATETIME,
    attribute_id2           VARCHAR(4) NOT NULL DEFAULT '',
    dim_value2              VARCHAR(25) NOT NULL DEFAULT '',
    value_1                 DECIMAL(28,8) NOT NULL DEFAULT 0
);
CREATE TABLE ahsvaluedef (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    value_type              INT NOT NULL DEFAULT 0,
    value_id                VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    reg_unit                VARCHAR(3) NOT NULL DEFAULT '',
    formula_id              VARCHAR(25) NOT NULL DEFAULT '',
    is_virtual_rate         INT NOT NULL DEFAULT 0,
    complete_in_ts          INT NOT NULL DEFAULT 0,
    complete_in_absence     INT NOT NULL DEFAULT 0,
    show_absence            INT NOT NULL DEFAULT 0,
    show_tse                INT NOT NULL DEFAULT 0
);
CREATE TABLE apsapplicant (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    applicant               VARCHAR(25) NOT NULL DEFAULT '',
    name                    VARCHAR(255) NOT NULL DEFAULT ''
);
CREATE TABLE aprwagerule (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    wage_rule               VARCHAR(25) NOT NULL DEFAULT '',
    variant                 INT NOT NULL DEFAULT 0,
    period_no               INT NOT NULL DEFAULT 0
);
CREATE TABLE aprpdregister (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    pd                      VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    pd_type                 VARCHAR(2) NOT NULL DEFAULT '',
    account                 VARCHAR(25) NOT NULL DEFAULT '',
    dim_1_flag              INT NOT NULL DEFAULT 0,
    dim_1                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_1_flag2             INT NOT NULL DEFAULT 0,
    dim_12                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_2_flag              INT NOT NULL DEFAULT 0,
    dim_2                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_2_flag2             INT NOT NULL DEFAULT 0,
    dim_22                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_3_flag              INT NOT NULL DEFAULT 0,
    dim_3                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_3_flag2             INT NOT NULL DEFAULT 0,
    dim_32                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_4_flag              INT NOT NULL DEFAULT 0,
    dim_4                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_4_flag2             INT NOT NULL DEFAULT 0,
    dim_42                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_5_flag              INT NOT NULL DEFAULT 0,
    dim_5                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_5_flag2             INT NOT NULL DEFAULT 0,
    dim_52                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_6_flag              INT NOT NULL DEFAULT 0,
    dim_6                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_6_flag2             INT NOT NULL DEFAULT 0,
    dim_62                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_7_flag              INT NOT NULL DEFAULT 0,
    dim_7                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_7_flag2             INT NOT NULL DEFAULT 0,
    dim_72                  VARCHAR(25) NOT NULL DEFAULT '',
    tax_code                VARCHAR(25) NOT NULL DEFAULT '',
    tax_system              VARCHAR(25) NOT NULL DEFAULT '',
    supplier_id             VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aprpdlimit (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    pd                      VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    balance_id              VARCHAR(25) NOT NULL DEFAULT '',
    limit_field             VARCHAR(25) NOT NULL DEFAULT '',
    alt_pd_value_ref        VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aprpdrel (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    pd_rel                  VARCHAR(25) NOT NULL DEFAULT '',
    pd                      VARCHAR(25) NOT NULL DEFAULT '',
    last_update             DATETIME,
    user_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aprpaytransfer (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    resource_id             VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0
);
CREATE TABLE ahsresources (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    resource_id             VARCHAR(25) NOT NULL DEFAULT '',
    name                    VARCHAR(255) NOT NULL DEFAULT '',
    short_name              VARCHAR(10) NOT NULL DEFAULT '',
    date_from               DATETIME,
    date_to                 DATETIME,
    parttime_pct            DECIMAL(28,8) NOT NULL DEFAULT 0,
    supplier_id             VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE ahsrelatives (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    resource_id             VARCHAR(25) NOT NULL DEFAULT '',
    name                    VARCHAR(255) NOT NULL DEFAULT '',
    is_relative             INT NOT NULL DEFAULT 0,
    is_emergency_contact    INT NOT NULL DEFAULT 0,
    is_beneficiary          INT NOT NULL DEFAULT 0
);
CREATE TABLE ahsrates (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    value_id                VARCHAR(25) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id2           VARCHAR(4) NOT NULL DEFAULT '',
    dim_value2              VARCHAR(25) NOT NULL DEFAULT '',
    date_from               DATETIME,
    date_to                 DATETIME
);
CREATE TABLE ahsresschedule (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    resource_id             VARCHAR(25) NOT NULL DEFAULT '',
    post_id                 VARCHAR(25) NOT NULL DEFAULT '',
    trans_date              DATETIME,
    work_schedule           VARCHAR(25) NOT NULL DEFAULT '',
    time_from               VARCHAR(5) NOT NULL DEFAULT '',
    time_to                 VARCHAR(5) NOT NULL DEFAULT ''
);
CREATE TABLE aprresglanalysis (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    resource_id             VARCHAR(25) NOT NULL DEFAULT '',
    post_id                 VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    date_from               DATETIME,
    date_to                 DATETIME,
    sequence_ref            INT NOT NULL DEFAULT 0,
    percentage              DECIMAL(28,8) NOT NULL DEFAULT 0
);
CREATE TABLE ahstrainingreq (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    resource_id             VARCHAR(25) NOT NULL DEFAULT '',
    rel_attr_id             VARCHAR(4) NOT NULL DEFAULT '',
    rel_value               VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT ''
);
CREATE TABLE aprpost (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    post_id                 VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    wage_rule               VARCHAR(25) NOT NULL DEFAULT '',
    variant                 INT NOT NULL DEFAULT 0,
    scale_id                VARCHAR(25) NOT NULL DEFAULT '',
    date_from               DATETIME,
    date_to                 DATETIME
);
CREATE TABLE aagroleattr (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    role_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aprposcode (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    post_code               VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    wage_rule               VARCHAR(25) NOT NULL DEFAULT '',
    variant                 INT NOT NULL DEFAULT 0,
    date_from               DATETIME,
    date_to                 DATETIME
);
CREATE TABLE aagroledetail (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    role_id                 VARCHAR(25) NOT NULL DEFAULT '',
    user_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aaguserdetail (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    user_id                 VARCHAR(25) NOT NULL DEFAULT '',
    role_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE acruserlink (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    user_id                 VARCHAR(25) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE awfsubstrule (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    wf_user_id              VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    rel_attr_id             VARCHAR(4) NOT NULL DEFAULT '',
    recipient               VARCHAR(25) NOT NULL DEFAULT '',
    bflag                   INT NOT NULL DEFAULT 0,
    user_id                 VARCHAR(25) NOT NULL DEFAULT '',
    last_update             DATETIME
);
CREATE TABLE awfsubstruledetail (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    wf_user_id              VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    include_user            VARCHAR(25) NOT NULL DEFAULT '',
    exclude_user            VARCHAR(25) NOT NULL DEFAULT '',
    user_id                 VARCHAR(25) NOT NULL DEFAULT '',
    last_update             DATETIME
);
CREATE TABLE atsproject (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    project                 VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    head_project            VARCHAR(25) NOT NULL DEFAULT '',
    unit_id                 VARCHAR(25) NOT NULL DEFAULT '',
    customer_id             VARCHAR(25) NOT NULL DEFAULT '',
    currency                VARCHAR(25) NOT NULL DEFAULT '',
    cur_type                VARCHAR(25) NOT NULL DEFAULT '',
    inv_flag                INT NOT NULL DEFAULT 0,
    inv_attr_id             VARCHAR(4) NOT NULL DEFAULT '',
    invoice_code            VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE atsactivity (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    project                 VARCHAR(25) NOT NULL DEFAULT '',
    activity                VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE atsconnect (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    project                 VARCHAR(25) NOT NULL DEFAULT '',
    activity                VARCHAR(25) NOT NULL DEFAULT '',
    work_order              VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE atsinvinfo (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    invoice_code            VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE atsmilestone (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    milestone               VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE atsworkorder (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    project                 VARCHAR(25) NOT NULL DEFAULT '',
    work_order              VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    inv_flag                INT NOT NULL DEFAULT 0,
    department              VARCHAR(25) NOT NULL DEFAULT '',
    dim1                    VARCHAR(25) NOT NULL DEFAULT '',
    dim2                    VARCHAR(25) NOT NULL DEFAULT '',
    dim3                    VARCHAR(25) NOT NULL DEFAULT '',
    dim4                    VARCHAR(25) NOT NULL DEFAULT '',
    customer_id             VARCHAR(25) NOT NULL DEFAULT '',
    inv_attr_id             VARCHAR(4) NOT NULL DEFAULT '',
    invoice_code            VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE ahsworkschedule (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    work_schedule           VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    status                  VARCHAR(1) NOT NULL DEFAULT '',
    part_time_percentage    INT NOT NULL DEFAULT 0,
    week_no                 INT NOT NULL DEFAULT 0,
    day_no                  INT NOT NULL DEFAULT 0
);
CREATE TABLE algartcharges (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    article_id              INT NOT NULL DEFAULT 0,
    charge_code             VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE algeancodes (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    article_id              INT NOT NULL DEFAULT 0,
    ean                     VARCHAR(25) NOT NULL DEFAULT '',
    apar_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE algartdescr (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    article_id              INT NOT NULL DEFAULT 0,
    language                VARCHAR(2) NOT NULL DEFAULT '',
    text_type               VARCHAR(25) NOT NULL DEFAULT '',
    line_no                 INT NOT NULL DEFAULT 0,
    description             VARCHAR(255) NOT NULL DEFAULT ''
);
CREATE TABLE asoprice (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    article_id              INT NOT NULL DEFAULT 0,
    date_from               DATETIME,
    unit_code               VARCHAR(25) NOT NULL DEFAULT '',
    apar_gr_id              VARCHAR(2) NOT NULL DEFAULT '',
    apar_id                 VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE apoprice (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    article_id              INT NOT NULL DEFAULT 0,
    apar_id                 VARCHAR(25) NOT NULL DEFAULT '',
    sort_order              INT NOT NULL DEFAULT 0,
    date_from               DATETIME
);
CREATE TABLE algunits (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    article_id              INT NOT NULL DEFAULT 0,
    unit_code               VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE atacourse (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    course                  VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT ''
);
CREATE TABLE atacompetence (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    rel_attr_id             VARCHAR(4) NOT NULL DEFAULT '',
    rel_value               VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE ataequipment (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    rel_value               VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE ataoutlineinfo (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    type                    VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT ''
);
CREATE TABLE atarelcourse (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    attribute_id            VARCHAR(4) NOT NULL DEFAULT '',
    dim_value               VARCHAR(25) NOT NULL DEFAULT '',
    rel_course              VARCHAR(25) NOT NULL DEFAULT '',
    bflag                   INT NOT NULL DEFAULT 0,
    comments                VARCHAR(255) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0
);
CREATE TABLE atacalendar (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    course_id               VARCHAR(25) NOT NULL DEFAULT '',
    course                  VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    time_from               VARCHAR(5) NOT NULL DEFAULT '',
    time_to                 VARCHAR(5) NOT NULL DEFAULT ''
);
CREATE TABLE ataparticipants (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    course_id               VARCHAR(25) NOT NULL DEFAULT '',
    participant             VARCHAR(25) NOT NULL DEFAULT '',
    apar_type               VARCHAR(4) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    change_type             INT NOT NULL DEFAULT 0
);
CREATE TABLE ataschedule (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    course_id               VARCHAR(25) NOT NULL DEFAULT '',
    date_1                  DATETIME,
    time_from               VARCHAR(5) NOT NULL DEFAULT '',
    time_to                 VARCHAR(5) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    last_update             DATETIME
);
CREATE TABLE aatasset (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    asset_id                VARCHAR(25) NOT NULL DEFAULT '',
    master_att_id           VARCHAR(25) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    asset_group             VARCHAR(25) NOT NULL DEFAULT '',
    cap_date_from           DATETIME,
    date_from               DATETIME,
    date_to                 DATETIME,
    dim_1                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_1_fixed             INT NOT NULL DEFAULT 0,
    dim_2                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_2_fixed             INT NOT NULL DEFAULT 0,
    dim_3                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_3_fixed             INT NOT NULL DEFAULT 0,
    dim_4                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_4_fixed             INT NOT NULL DEFAULT 0,
    dim_5                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_5_fixed             INT NOT NULL DEFAULT 0,
    dim_6                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_6_fixed             INT NOT NULL DEFAULT 0,
    dim_7                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_7_fixed             INT NOT NULL DEFAULT 0
);
CREATE TABLE aatassetbook (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    asset_id                VARCHAR(25) NOT NULL DEFAULT '',
    depr_book_id            VARCHAR(25) NOT NULL DEFAULT '',
    post_setup_id           VARCHAR(25) NOT NULL DEFAULT '',
    currency                VARCHAR(25) NOT NULL DEFAULT '',
    base_amount             DECIMAL(28,8) NOT NULL DEFAULT 0,
    lifetime                INT NOT NULL DEFAULT 0,
    cap_date_from           DATETIME,
    date_from               DATETIME,
    date_to                 DATETIME,
    depr_method             VARCHAR(25) NOT NULL DEFAULT '',
    frequency               VARCHAR(25) NOT NULL DEFAULT '',
    depr_table_id           VARCHAR(25) NOT NULL DEFAULT '',
    capitalise_flag         INT NOT NULL DEFAULT 0
);
CREATE TABLE agltransact (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    voucher_no              INT NOT NULL DEFAULT 0,
    sequence_no             INT NOT NULL DEFAULT 0
);
CREATE TABLE algbatchinput (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    batch_id                VARCHAR(25) NOT NULL DEFAULT '',
    period                  INT NOT NULL DEFAULT 0,
    keep_orderid            INT NOT NULL DEFAULT 0,
    stop_on_err             INT NOT NULL DEFAULT 0,
    voucher_type            VARCHAR(255) NOT NULL DEFAULT '',
    test_yn                 INT NOT NULL DEFAULT 0,
    workflow_yn             INT NOT NULL DEFAULT 0,
    query                   VARCHAR(255) NOT NULL DEFAULT '',
    query_param1            VARCHAR(255) NOT NULL DEFAULT '',
    query_param2            VARCHAR(255) NOT NULL DEFAULT '',
    query_param3            VARCHAR(255) NOT NULL DEFAULT '',
    asqlflag                INT NOT NULL DEFAULT 0,
    report_file             VARCHAR(255) NOT NULL DEFAULT '',
    relation                VARCHAR(255) NOT NULL DEFAULT '',
    variant                 INT NOT NULL DEFAULT 0,
    server_queue            VARCHAR(25) NOT NULL DEFAULT '',
    copies                  INT NOT NULL DEFAULT 0,
    priority                INT NOT NULL DEFAULT 0,
    printer                 VARCHAR(25) NOT NULL DEFAULT '',
    e_mail_conf             INT NOT NULL DEFAULT 0,
    status                  VARCHAR(1) NOT NULL DEFAULT '',
    address                 VARCHAR(255) NOT NULL DEFAULT '',
    apar_id                 VARCHAR(255) NOT NULL DEFAULT '',
    apar_id_ref             VARCHAR(255) NOT NULL DEFAULT '',
    apar_name               VARCHAR(255) NOT NULL DEFAULT '',
    bank_account            VARCHAR(255) NOT NULL DEFAULT '',
    client_ref              VARCHAR(255) NOT NULL DEFAULT '',
    contract_id             VARCHAR(255) NOT NULL DEFAULT '',
    control                 VARCHAR(255) NOT NULL DEFAULT '',
    currency                VARCHAR(255) NOT NULL DEFAULT '',
    del_met_descr           VARCHAR(255) NOT NULL DEFAULT '',
    del_term_descr          VARCHAR(255) NOT NULL DEFAULT '',
    deliv_addr              VARCHAR(255) NOT NULL DEFAULT '',
    deliv_attention         VARCHAR(255) NOT NULL DEFAULT '',
    deliv_countr            VARCHAR(255) NOT NULL DEFAULT '',
    deliv_method            VARCHAR(255) NOT NULL DEFAULT '',
    deliv_terms             VARCHAR(255) NOT NULL DEFAULT '',
    exch_rate               DECIMAL(28,8) NOT NULL DEFAULT 0,
    ext_ord_ref             VARCHAR(255) NOT NULL DEFAULT '',
    ext_order_id            VARCHAR(255) NOT NULL DEFAULT '',
    intrule_id              VARCHAR(255) NOT NULL DEFAULT '',
    main_apar_id            VARCHAR(255) NOT NULL DEFAULT '',
    mark_attention          VARCHAR(255) NOT NULL DEFAULT '',
    mark_ctry_cd            VARCHAR(255) NOT NULL DEFAULT '',
    markings                VARCHAR(255) NOT NULL DEFAULT '',
    order_date              DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    order_id                INT NOT NULL DEFAULT 0,
    order_type              VARCHAR(255) NOT NULL DEFAULT '',
    pay_method              VARCHAR(255) NOT NULL DEFAULT '',
    pay_temp                VARCHAR(255) NOT NULL DEFAULT '',
    place                   VARCHAR(255) NOT NULL DEFAULT '',
    province                VARCHAR(255) NOT NULL DEFAULT '',
    responsible             VARCHAR(255) NOT NULL DEFAULT '',
    responsible2            VARCHAR(255) NOT NULL DEFAULT '',
    template_id             INT NOT NULL DEFAULT 0,
    terms_id                VARCHAR(255) NOT NULL DEFAULT '',
    Text1                   VARCHAR(255) NOT NULL DEFAULT '',
    text2                   VARCHAR(255) NOT NULL DEFAULT '',
    text3                   VARCHAR(255) NOT NULL DEFAULT '',
    text4                   VARCHAR(255) NOT NULL DEFAULT '',
    voucher_ref             INT NOT NULL DEFAULT 0,
    zip_code                VARCHAR(255) NOT NULL DEFAULT '',
    account                 VARCHAR(255) NOT NULL DEFAULT '',
    accountable             VARCHAR(255) NOT NULL DEFAULT '',
    allocation_key          INT NOT NULL DEFAULT 0,
    amount                  DECIMAL(28,8) NOT NULL DEFAULT 0,
    amount_set              INT NOT NULL DEFAULT 0,
    art_descr               VARCHAR(255) NOT NULL DEFAULT '',
    article                 VARCHAR(255) NOT NULL DEFAULT '',
    att_1_id                VARCHAR(255) NOT NULL DEFAULT '',
    att_2_id                VARCHAR(255) NOT NULL DEFAULT '',
    att_3_id                VARCHAR(255) NOT NULL DEFAULT '',
    att_4_id                VARCHAR(255) NOT NULL DEFAULT '',
    att_5_id                VARCHAR(255) NOT NULL DEFAULT '',
    att_6_id                VARCHAR(255) NOT NULL DEFAULT '',
    att_7_id                VARCHAR(255) NOT NULL DEFAULT '',
    confirm_date            DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    cur_amount              DECIMAL(28,8) NOT NULL DEFAULT 0,
    deliv_date              DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    dim_1                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_2                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_3                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_4                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_5                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_6                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_7                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_1             VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_2             VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_3             VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_4             VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_5             VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_6             VARCHAR(255) NOT NULL DEFAULT '',
    dim_value_7             VARCHAR(255) NOT NULL DEFAULT '',
    ean                     VARCHAR(255) NOT NULL DEFAULT '',
    line_no                 INT NOT NULL DEFAULT 0,
    location                VARCHAR(255) NOT NULL DEFAULT '',
    lot                     VARCHAR(255) NOT NULL DEFAULT '',
    obs_date                DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    rel_value               VARCHAR(255) NOT NULL DEFAULT '',
    sequence_ref            INT NOT NULL DEFAULT 0,
    serial_no               VARCHAR(255) NOT NULL DEFAULT '',
    sup_article             VARCHAR(255) NOT NULL DEFAULT '',
    tax_code                VARCHAR(255) NOT NULL DEFAULT '',
    tax_system              VARCHAR(255) NOT NULL DEFAULT '',
    unit_code               VARCHAR(255) NOT NULL DEFAULT '',
    unit_descr              VARCHAR(255) NOT NULL DEFAULT '',
    warehouse               VARCHAR(255) NOT NULL DEFAULT '',
    value_1                 DECIMAL(28,8) NOT NULL DEFAULT 0,
    long_info1              VARCHAR(255) NOT NULL DEFAULT '',
    long_info2              VARCHAR(255) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    short_info              VARCHAR(255) NOT NULL DEFAULT '',
    pay_temp_id             VARCHAR(255) NOT NULL DEFAULT '',
    trans_type              VARCHAR(255) NOT NULL DEFAULT '',
    unit_price              DECIMAL(28,8) NOT NULL DEFAULT 0
);
CREATE TABLE acrbatchinput (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    batch_id                VARCHAR(25) NOT NULL DEFAULT '',
    period                  INT NOT NULL DEFAULT 0,
    interface               VARCHAR(25) NOT NULL DEFAULT '',
    vouch_flag              INT NOT NULL DEFAULT 0,
    zip_code                VARCHAR(15) NOT NULL DEFAULT '',
    file_name               VARCHAR(255) NOT NULL DEFAULT '',
    post                    INT NOT NULL DEFAULT 0,
    trig_stop               INT NOT NULL DEFAULT 0,
    compute_tax             INT NOT NULL DEFAULT 0,
    format                  VARCHAR(255) NOT NULL DEFAULT '',
    agg_trans               INT NOT NULL DEFAULT 0,
    keep_batch              INT NOT NULL DEFAULT 0,
    agg_apar                INT NOT NULL DEFAULT 0,
    max_errors              INT NOT NULL DEFAULT 0,
    err_acc                 VARCHAR(255) NOT NULL DEFAULT '',
    trig_chk                INT NOT NULL DEFAULT 0,
    query                   VARCHAR(255) NOT NULL DEFAULT '',
    query_param1            VARCHAR(255) NOT NULL DEFAULT '',
    query_param2            VARCHAR(255) NOT NULL DEFAULT '',
    query_param3            VARCHAR(255) NOT NULL DEFAULT '',
    recalc_v2               INT NOT NULL DEFAULT 0,
    recalc_v3               INT NOT NULL DEFAULT 0,
    recalc_amt              INT NOT NULL DEFAULT 0,
    company                 VARCHAR(255) NOT NULL DEFAULT '',
    only_errors             INT NOT NULL DEFAULT 0,
    start_tps               INT NOT NULL DEFAULT 0,
    registration            INT NOT NULL DEFAULT 0,
    asqlflag                INT NOT NULL DEFAULT 0,
    report_file             VARCHAR(255) NOT NULL DEFAULT '',
    max_inv_diff            INT NOT NULL DEFAULT 0,
    seq_no_flag             INT NOT NULL DEFAULT 0,
    init_ag16               INT NOT NULL DEFAULT 0,
    chk_vou_date            VARCHAR(255) NOT NULL DEFAULT '',
    report_file2            VARCHAR(255) NOT NULL DEFAULT '',
    mult_vou_dat            INT NOT NULL DEFAULT 0,
    orphan_tax              INT NOT NULL DEFAULT 0,
    variant                 INT NOT NULL DEFAULT 0,
    server_queue            VARCHAR(25) NOT NULL DEFAULT '',
    copies                  INT NOT NULL DEFAULT 0,
    priority                INT NOT NULL DEFAULT 0,
    printer                 VARCHAR(25) NOT NULL DEFAULT '',
    e_mail_conf             INT NOT NULL DEFAULT 0,
    status                  VARCHAR(1) NOT NULL DEFAULT '',
    dc_flag                 INT NOT NULL DEFAULT 0,
    trans_type              VARCHAR(255) NOT NULL DEFAULT '',
    voucher_type            VARCHAR(255) NOT NULL DEFAULT '',
    account                 VARCHAR(255) NOT NULL DEFAULT '',
    dim_1                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_2                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_3                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_4                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_5                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_6                   VARCHAR(255) NOT NULL DEFAULT '',
    dim_7                   VARCHAR(255) NOT NULL DEFAULT '',
    description             VARCHAR(255) NOT NULL DEFAULT '',
    trans_date              DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    currency                VARCHAR(255) NOT NULL DEFAULT '',
    tax_code                VARCHAR(255) NOT NULL DEFAULT '',
    tax_system              VARCHAR(255) NOT NULL DEFAULT '',
    value_1                 DECIMAL(28,8) NOT NULL DEFAULT 0,
    value_2                 DECIMAL(28,8) NOT NULL DEFAULT 0,
    value_3                 DECIMAL(28,8) NOT NULL DEFAULT 0,
    amount                  DECIMAL(28,8) NOT NULL DEFAULT 0,
    cur_amount              DECIMAL(28,8) NOT NULL DEFAULT 0,
    voucher_date            DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ext_ref                 VARCHAR(255) NOT NULL DEFAULT '',
    sequence_no             INT NOT NULL DEFAULT 0,
    account2                VARCHAR(255) NOT NULL DEFAULT '',
    address                 VARCHAR(255) NOT NULL DEFAULT '',
    allocation_key          INT NOT NULL DEFAULT 0,
    apar_id                 VARCHAR(255) NOT NULL DEFAULT '',
    apar_name               VARCHAR(255) NOT NULL DEFAULT '',
    apar_type               VARCHAR(255) NOT NULL DEFAULT '',
    arrival_date            DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    arrive_id               INT NOT NULL DEFAULT 0,
    bank_acc_type           VARCHAR(255) NOT NULL DEFAULT '',
    bank_account            VARCHAR(255) NOT NULL DEFAULT '',
    base_amount             DECIMAL(28,8) NOT NULL DEFAULT 0,
    base_curr               DECIMAL(28,8) NOT NULL DEFAULT 0,
    clearing_code           VARCHAR(255) NOT NULL DEFAULT '',
    commitment              VARCHAR(255) NOT NULL DEFAULT '',
    compl_delay             DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    complaint               VARCHAR(255) NOT NULL DEFAULT '',
    curr_licence            VARCHAR(255) NOT NULL DEFAULT '',
    disc_date               DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    discount                DECIMAL(28,8) NOT NULL DEFAULT 0,
    due_date                DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ext_inv_ref             VARCHAR(255) NOT NULL DEFAULT '',
    factor_short            VARCHAR(255) NOT NULL DEFAULT '',
    intrule_id              VARCHAR(255) NOT NULL DEFAULT '',
    kid                     VARCHAR(255) NOT NULL DEFAULT '',
    number_1                DECIMAL(28,8) NOT NULL DEFAULT 0,
    order_id                INT NOT NULL DEFAULT 0,
    orig_reference          INT NOT NULL DEFAULT 0,
    pay_currency            VARCHAR(255) NOT NULL DEFAULT '',
    pay_flag                INT NOT NULL DEFAULT 0,
    pay_method              VARCHAR(255) NOT NULL DEFAULT '',
    pay_temp_id             VARCHAR(255) NOT NULL DEFAULT '',
    pay_transfer            VARCHAR(255) NOT NULL DEFAULT '',
    period_no               INT NOT NULL DEFAULT 0,
    place                   VARCHAR(255) NOT NULL DEFAULT '',
    province                VARCHAR(255) NOT NULL DEFAULT '',
    responsible             VARCHAR(255) NOT NULL DEFAULT '',
    sequence_ref            INT NOT NULL DEFAULT 0,
    swift                   VARCHAR(255) NOT NULL DEFAULT '',
    tax_id                  INT NOT NULL DEFAULT 0,
    vat_reg_no              VARCHAR(255) NOT NULL DEFAULT '',
    voucher_no              INT NOT NULL DEFAULT 0,
    voucher_ref             INT NOT NULL DEFAULT 0
);
CREATE TABLE apodetail (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    order_id                INT NOT NULL DEFAULT 0,
    line_no                 INT NOT NULL DEFAULT 0,
    sequence_no             INT NOT NULL DEFAULT 0,
    article                 VARCHAR(25) NOT NULL DEFAULT '',
    art_descr               VARCHAR(255) NOT NULL DEFAULT '',
    sup_article             VARCHAR(25) NOT NULL DEFAULT '',
    unit_code               VARCHAR(25) NOT NULL DEFAULT '',
    rev_val                 DECIMAL(28,8) NOT NULL DEFAULT 0,
    rev_price               DECIMAL(28,8) NOT NULL DEFAULT 0,
    disc_percent            DECIMAL(28,8) NOT NULL DEFAULT 0,
    rev_del_date            DATETIME,
    template_id             INT NOT NULL DEFAULT 0,
    warehouse               VARCHAR(25) NOT NULL DEFAULT '',
    location                VARCHAR(25) NOT NULL DEFAULT '',
    product_text            VARCHAR(255) NOT NULL DEFAULT '',
    period                  INT NOT NULL DEFAULT 0,
    status                  VARCHAR(1) NOT NULL DEFAULT '',
    account                 VARCHAR(25) NOT NULL DEFAULT '',
    dim_1                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_2                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_3                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_4                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_5                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_6                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_7                   VARCHAR(25) NOT NULL DEFAULT '',
    tax_code                VARCHAR(25) NOT NULL DEFAULT '',
    tax_system              VARCHAR(25) NOT NULL DEFAULT '',
    percentage              DECIMAL(28,8) NOT NULL DEFAULT 0,
    amount                  DECIMAL(28,8) NOT NULL DEFAULT 0
);
CREATE TABLE aporeqdetail (
    client                  VARCHAR(25) NOT NULL DEFAULT '',
    order_id                INT NOT NULL DEFAULT 0,
    line_no                 INT NOT NULL DEFAULT 0,
    sequence_no             INT NOT NULL DEFAULT 0,
    article                 VARCHAR(25) NOT NULL DEFAULT '',
    art_descr               VARCHAR(255) NOT NULL DEFAULT '',
    sup_article             VARCHAR(25) NOT NULL DEFAULT '',
    unit_code               VARCHAR(25) NOT NULL DEFAULT '',
    rev_val                 DECIMAL(28,8) NOT NULL DEFAULT 0,
    rev_price               DECIMAL(28,8) NOT NULL DEFAULT 0,
    disc_percent            DECIMAL(28,8) NOT NULL DEFAULT 0,
    rev_del_date            DATETIME,
    template_id             INT NOT NULL DEFAULT 0,
    warehouse               VARCHAR(25) NOT NULL DEFAULT '',
    location                VARCHAR(25) NOT NULL DEFAULT '',
    product_text            VARCHAR(255) NOT NULL DEFAULT '',
    period                  INT NOT NULL DEFAULT 0,
    status                  VARCHAR(1) NOT NULL DEFAULT '',
    account                 VARCHAR(25) NOT NULL DEFAULT '',
    dim_1                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_2                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_3                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_4                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_5                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_6                   VARCHAR(25) NOT NULL DEFAULT '',
    dim_7                   VARCHAR(25) NOT NULL DEFAULT '',
    tax_code                VARCHAR(25) NOT NULL DEFAULT '',
    tax_system              VARCHAR(25) NOT NULL DEFAULT '',
    percentage              DECIMAL(28,8) NOT NULL DEFAULT 0,
    amount                  DECIMAL(28,8) NOT NULL DEFAULT 0,
    apar_id                 VARCHAR(25) NOT NULL DEFAULT '',
    currency                VARCHAR(25) NOT NULL DEFAULT '',
    unit_price              DECIMAL(28,8) NOT NULL DEFAULT 0,
    deliv_date              DATETIME,
    responsible             VARCHAR(25) NOT NULL DEFAULT '',
    contract_id             VARCHAR(25) NOT NULL DEFAULT ''
);
ALTER TABLE agldimvalue ADD COLUMN value_1     DECIMAL(28,8) NOT NULL DEFAULT 0;
ALTER TABLE atscostrates ADD COLUMN unit_id     VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE atscostrates ADD COLUMN price_elemnt   VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE atscostrates ADD COLUMN costcategory   VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE atscostrates ADD COLUMN resource_typ   VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE atscostrates ADD COLUMN period_from    INT NOT NULL DEFAULT 0;
ALTER TABLE ahsrelvalue ADD COLUMN value_1     DECIMAL(28,8) NOT NULL DEFAULT 0;
ALTER TABLE aprresourcepost ADD COLUMN bflag_exclude   INT NOT NULL DEFAULT 0;
ALTER TABLE aprposrelvalue ADD COLUMN default_relation  INT NOT NULL DEFAULT 0;
ALTER TABLE aprposrelvalue ADD COLUMN bflag_1     INT NOT NULL DEFAULT 0;
ALTER TABLE aprposrelvalue ADD COLUMN bflag_2     INT NOT NULL DEFAULT 0;
ALTER TABLE aprposrelvalue ADD COLUMN bflag_3     INT NOT NULL DEFAULT 0;
ALTER TABLE aprposrelvalue ADD COLUMN bflag_4     INT NOT NULL DEFAULT 0;
ALTER TABLE aprposrelvalue ADD COLUMN value_1     DECIMAL(28,8) NOT NULL DEFAULT 0;
ALTER TABLE aagrole ADD COLUMN menu_access    INT NOT NULL DEFAULT 0;
ALTER TABLE aagrole ADD COLUMN work_flow    INT NOT NULL DEFAULT 0;
ALTER TABLE aagrole ADD COLUMN position    INT NOT NULL DEFAULT 0;
ALTER TABLE aagrole ADD COLUMN share_tasks    INT NOT NULL DEFAULT 0;
ALTER TABLE aaguser ADD COLUMN def_client    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE aaguser ADD COLUMN date_from    DATETIME;
ALTER TABLE aaguser ADD COLUMN date_to     DATETIME;
ALTER TABLE aaguser ADD COLUMN time_from    INT NOT NULL DEFAULT 0;
ALTER TABLE aaguser ADD COLUMN time_to     INT NOT NULL DEFAULT 0;
ALTER TABLE aaguser ADD COLUMN password    VARCHAR(50) NOT NULL DEFAULT '';
ALTER TABLE aaguser ADD COLUMN force_password_change INT NOT NULL DEFAULT 0;
ALTER TABLE aaguser ADD COLUMN password_never_expires INT NOT NULL DEFAULT 0;
-- The seed user's password, which the ERP's web-services host checks a caller's credentials against
UPDATE aaguser SET password = 'sysen' WHERE user_id = 'SYSEN';
UPDATE aaguser SET date_from = '1900-01-01 00:00:00', date_to = '2099-12-31 00:00:00' WHERE user_id = 'SYSEN';
ALTER TABLE aaguser ADD COLUMN domain_info    VARCHAR(255) NOT NULL DEFAULT '';
ALTER TABLE aaguser ADD COLUMN unit4_id    VARCHAR(255) NOT NULL DEFAULT '';
ALTER TABLE algarticle ADD COLUMN art_descr    VARCHAR(255) NOT NULL DEFAULT '';
ALTER TABLE algarticle ADD COLUMN unit_code    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE algrelvalue ADD COLUMN value_1     DECIMAL(28,8) NOT NULL DEFAULT 0;
ALTER TABLE aatrelvalue ADD COLUMN value_1     DECIMAL(28,8) NOT NULL DEFAULT 0;
ALTER TABLE apoheader ADD COLUMN order_type    VARCHAR(2) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN apar_id     VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN main_apar_id   VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN contract_id    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN period     INT NOT NULL DEFAULT 0;
ALTER TABLE apoheader ADD COLUMN apar_d_type    VARCHAR(4) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN apar_d_id    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN apar_ref_type   VARCHAR(4) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN apar_ref_id    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN delivery_flag   VARCHAR(1) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN warehouse    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN control_qty_delivered INT NOT NULL DEFAULT 0;
ALTER TABLE apoheader ADD COLUMN control_amt_ordered  INT NOT NULL DEFAULT 0;
ALTER TABLE apoheader ADD COLUMN control_amt_delivered INT NOT NULL DEFAULT 0;
ALTER TABLE apoheader ADD COLUMN header_text    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN footer_text    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE apoheader ADD COLUMN trans_id    INT NOT NULL DEFAULT 0;
ALTER TABLE apoheader ADD COLUMN voucher_type   VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE aporeqheader ADD COLUMN apar_id     VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE aporeqheader ADD COLUMN contract_id    VARCHAR(25) NOT NULL DEFAULT '';
ALTER TABLE aporeqheader ADD COLUMN trans_id    VARCHAR(10) NOT NULL DEFAULT '';
-- Attributes the master-file index (Masterfiles.xml, AttributeId) names.
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'A2', 'CURRENCY', 'Currency', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'A4', 'CUSTOMER', 'Customer', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'AJ', 'CUSTGROUP', 'Customer group', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'A18', 'CUSTFACTOR', 'Customer factoring company', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'AV', 'PAYCODE', 'Payment and deduction', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'GA', 'SUPPGROUP', 'Supplier group', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'C7', 'APPLICANT', 'Applicant', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'GJ', 'SUPPFACTOR', 'Supplier factoring company', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'C0', 'RESOURCE', 'Resource', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'C20', 'PAYSCALE', 'Pay scale', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'CG', 'POSITION', 'Position', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'C14', 'POSTCODE', 'Position code', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'C5', 'WORKSCHED', 'Work schedule', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'A11', 'ROLE', 'Role', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'GN', 'USER', 'User', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'D0', 'ARTICLE', 'Product', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'IA', 'COURSE', 'Course', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'IG', 'COURSEEVENT', 'Course event', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status) VALUES ('EN', 'BF', 'WORKORDER', 'Work order', 'N');
-- End of the definition tables.

-- Tables the master-file save services write
CREATE TABLE adsdocument (
    doc_guid        VARCHAR(36) NOT NULL PRIMARY KEY,
    doc_library     VARCHAR(25) NOT NULL DEFAULT '',
    doc_type        VARCHAR(25) NOT NULL DEFAULT '',
    doc_system_id   VARCHAR(25) NOT NULL DEFAULT '',
    title           VARCHAR(255) NOT NULL DEFAULT '',
    description     VARCHAR(255) NOT NULL DEFAULT '',
    free_text       VARCHAR(255) NOT NULL DEFAULT '',
    total_pages     INT NOT NULL DEFAULT 1,
    latest_revision INT NOT NULL DEFAULT 1,
    file_content    BLOB
);
CREATE TABLE adsindexvalue (
    doc_guid        VARCHAR(36) NOT NULL,
    sequence_no     INT NOT NULL,
    index_value     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (doc_guid, sequence_no)
);
-- The counters' rows name their attribute (autonumber and contact numbering read them by it).
ALTER TABLE aagiddetail ADD COLUMN attribute_id VARCHAR(4) NOT NULL DEFAULT '';
INSERT INTO aglrelation (client, attribute_id, rel_attr_id, description, status, required, flag, percent_set, duplicates, dim_v1_txt, period_id, sort_order)
VALUES ('EN', 'A0', 'C1', 'Account cost centre', 'N', '', '', 0, 0, '', 'N', 1);
CREATE TABLE aagusersec (
    user_id                 VARCHAR(25) NOT NULL PRIMARY KEY,
    abw_password            VARCHAR(255) NOT NULL DEFAULT '',
    domain_info             VARCHAR(255) NOT NULL DEFAULT '',
    identity_services_info  VARCHAR(255) NOT NULL DEFAULT '',
    force_password_change   INT NOT NULL DEFAULT 0,
    password_never_expires  INT NOT NULL DEFAULT 0,
    variant                 INT NOT NULL DEFAULT 0,
    user_stamp              VARCHAR(25) NOT NULL DEFAULT ''
);
CREATE TABLE aprrules (
    client                  VARCHAR(25) NOT NULL,
    pd                      VARCHAR(25) NOT NULL,
    pd_cost_distr           INT NOT NULL DEFAULT 0,
    PRIMARY KEY (client, pd)
);
-- A flexi-field group on personnel, with its value table.
CREATE TABLE afxresinfo (
    client                  VARCHAR(25) NOT NULL,
    attribute_id            VARCHAR(4) NOT NULL,
    dim_value               VARCHAR(25) NOT NULL,
    line_no                 INT NOT NULL DEFAULT 0,
    badge_no                VARCHAR(25) NOT NULL DEFAULT '',
    PRIMARY KEY (client, attribute_id, dim_value, line_no)
);
INSERT INTO aagflexiheader (flexi_gr_id, description, table_name, bflag, status) VALUES ('RESINFO', 'Resource information', 'afxresinfo', 0, 'N');
INSERT INTO aagflexidetail (flexi_gr_id, column_name, sequence_no, title, data_type, data_length, attribute_id, owner_column, bflag)
VALUES ('RESINFO', 'badge_no', 1, 'Badge number', 'A', 25, '', '', 0);
INSERT INTO acrflexiconnect (client, attribute_id, flexi_gr_id, tab, section, status) VALUES ('EN', 'C0', 'RESINFO', 0, 0, 'N');

-- Batch input (LG04 logistics, GL07 postings): the columns the batch-input rows carry beyond the definitions'
-- tables, what the order checks read (articles with amount set, deliveries, the over-delivery parameter),
-- the report variants per function and module with their parameters, the server queues, and the report
-- server's process rows (status 'T' once an order has run, message 'OK' unless it failed)
ALTER TABLE algbatchinput ADD COLUMN disc_percent DECIMAL(28,8) NOT NULL DEFAULT 0;
ALTER TABLE algarticle ADD COLUMN amount_set INT NOT NULL DEFAULT 0;
CREATE TABLE algdelivery (
    client          VARCHAR(25) NOT NULL DEFAULT '',
    order_id        INT NOT NULL DEFAULT 0,
    line_no         INT NOT NULL DEFAULT 0,
    vow_val         DECIMAL(28,8) NOT NULL DEFAULT 0
);
ALTER TABLE aagvireportvariants ADD COLUMN module VARCHAR(25) NOT NULL DEFAULT '';
CREATE TABLE aagrepparam (
    report_name     VARCHAR(25) NOT NULL,
    variant         INT NOT NULL,
    client          VARCHAR(25) NOT NULL DEFAULT '',
    user_id         VARCHAR(25) NOT NULL DEFAULT '',
    param_id        VARCHAR(50) NOT NULL,
    sequence_no     INT NOT NULL DEFAULT 0,
    param_def       VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (report_name, variant, param_id)
);
CREATE TABLE aagserverqueue (
    server_queue    VARCHAR(25) NOT NULL PRIMARY KEY,
    description     VARCHAR(255) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    type            CHAR(1) NOT NULL DEFAULT 'P'
);
CREATE TABLE aagprocessinfo (
    report_name     VARCHAR(25) NOT NULL,
    sequence_no     INT NOT NULL,
    client          VARCHAR(25) NOT NULL DEFAULT '',
    user_id         VARCHAR(25) NOT NULL DEFAULT '',
    status          CHAR(1) NOT NULL DEFAULT 'N',
    message         VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (report_name, sequence_no)
);
INSERT INTO asysmenu (menu_id, func_id, func_name, description, module) VALUES ('PO117', 117, 'LG04', 'Purchase order batch input', 'PO');
INSERT INTO asysmenu (menu_id, func_id, func_name, description, module) VALUES ('PO320', 320, 'LG04', 'Goods received batch input', 'PO');
INSERT INTO asysmenu (menu_id, func_id, func_name, description, module) VALUES ('SO103', 103, 'LG04', 'Sales order batch input', 'SO');
INSERT INTO asysmenu (menu_id, func_id, func_name, description, module) VALUES ('ST48', 48, 'LG04', 'Stock batch input', 'ST');
INSERT INTO asysmenu (menu_id, func_id, func_name, description, module) VALUES ('BI88', 88, 'GL07', 'Batch input of transactions', 'BI');
INSERT INTO aagvireportvariants (func_id, variant, description, module) VALUES (117, 1, 'Standard', 'PO');
INSERT INTO aagvireportvariants (func_id, variant, description, module) VALUES (320, 1, 'Standard', 'PO');
INSERT INTO aagvireportvariants (func_id, variant, description, module) VALUES (103, 1, 'Standard', 'SO');
INSERT INTO aagvireportvariants (func_id, variant, description, module) VALUES (48, 1, 'Standard', 'ST');
INSERT INTO aagvireportvariants (func_id, variant, description, module) VALUES (88, 1, 'Standard', 'BI');
INSERT INTO aagserverqueue (server_queue, description, status, type) VALUES ('DEFAULT', 'Default queue', 'N', 'P');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_0', 0, '1');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_1', 1, 'DEFAULT');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_2', 2, '5');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_3', 3, '');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_4', 4, '0');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_5', 5, 'N');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'param_8', 8, 'Auto-select');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('LG04', 1, 'general_param_server_queue', 9, 'DEFAULT');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_0', 0, '1');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_1', 1, 'DEFAULT');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_2', 2, '5');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_3', 3, '');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_4', 4, '0');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_5', 5, 'N');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'param_8', 8, 'Auto-select');
INSERT INTO aagrepparam (report_name, variant, param_id, sequence_no, param_def) VALUES ('GL07', 1, 'general_param_server_queue', 9, 'DEFAULT');
INSERT INTO acrcurrcodes (client, currency, description, cur_unit) VALUES ('EN', 'USD', 'US dollar', 100);
INSERT INTO aagparameter (name, sys_setup_code, client, value, on_flag) VALUES ('DEF_PERIOD_FROM', 'EN', 'EN', '200001', 1);
INSERT INTO aagparameter (name, sys_setup_code, client, value, on_flag) VALUES ('DEF_PERIOD_TO', 'EN', 'EN', '209999', 1);
INSERT INTO ahsresources (client, resource_id, name, short_name, date_from, date_to) VALUES ('EN', 'R1', 'First resource', 'R1', '2020-01-01 00:00:00', '2099-12-31 00:00:00');
INSERT INTO agldimvalue (client, attribute_id, dim_value, description, status) VALUES ('EN', 'C0', 'R1', 'First resource', 'N');
INSERT INTO agldimension (client, attribute_id, att_name, description, status, dim_position, data_type, data_length, rel_attr_id, period_type)
VALUES ('EN', 'C3', 'EMPGROUP', 'Employee group', 'N', '4', 'A', 25, '', '1');
INSERT INTO adslibrary (doc_library, attribute_id) VALUES ('EN', '');
INSERT INTO adsdocliblink (client, doc_library) VALUES ('EN', 'EN');
INSERT INTO aagidheader (client, no_series_id, attribute_id) VALUES ('EN', 'CU', 'A4');
INSERT INTO aagiddetail (client, no_series_id, line_no, next_no, attribute_id) VALUES ('EN', 'CU', 1, 50001, 'A4');
INSERT INTO aagrole (role_id, description, bflag, status, date_to) VALUES ('POSROLE', 'Position role', 16, 'N', '2099-12-31 00:00:00');
