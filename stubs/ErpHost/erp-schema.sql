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
    status          CHAR(1) NOT NULL DEFAULT 'N'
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
    value_1         DECIMAL(28,8) NOT NULL DEFAULT 0,
    date_from       DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    date_to         DATETIME NOT NULL DEFAULT '2099-12-31 00:00:00',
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
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, attribute_id, flexi_gr_id)
);

-- Number series (autonumbering)
CREATE TABLE aagidheader (
    client          VARCHAR(25) NOT NULL,
    no_series_id    VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    status          CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (client, no_series_id)
);
CREATE TABLE aagiddetail (
    client          VARCHAR(25) NOT NULL,
    no_series_id    VARCHAR(25) NOT NULL,
    line_no         INT NOT NULL DEFAULT 0,
    next_no         INT NOT NULL DEFAULT 1,
    PRIMARY KEY (client, no_series_id, line_no)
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
    PRIMARY KEY (doc_library, doc_type)
);
CREATE TABLE adsdoctypedet (
    doc_type        VARCHAR(25) NOT NULL,
    attribute_id    VARCHAR(4) NOT NULL,
    sequence_no     INT NOT NULL DEFAULT 0,
    default_value   VARCHAR(255) NOT NULL DEFAULT '',
    data_length     INT NOT NULL DEFAULT 25,
    doc_key_flag    INT NOT NULL DEFAULT 0,
    index_key_flag  INT NOT NULL DEFAULT 0,
    val_status      INT NOT NULL DEFAULT 0,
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
INSERT INTO aagrole (role_id, description, status) VALUES ('ADMIN', 'Administrators', 'N');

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
