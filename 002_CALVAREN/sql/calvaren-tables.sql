-- CALVAREN's own tables in the ERP database (run once when the product is installed).

-- General settings per user; the row with an empty user name holds the defaults.
CREATE TABLE amflgeneralsetting (
    user_name                       VARCHAR(25) NOT NULL PRIMARY KEY,
    date_format                     INT NOT NULL DEFAULT 0,
    test_mode                       INT NOT NULL DEFAULT 0,
    protect_workbook                INT NOT NULL DEFAULT 0,
    add_help_tab                    INT NOT NULL DEFAULT 0,
    calvaren_operation              INT NOT NULL DEFAULT 2,
    work_book_password              VARCHAR(255) NOT NULL DEFAULT '',
    continue_on_error               INT NOT NULL DEFAULT 0,
    validate_amount                 INT NOT NULL DEFAULT 0,
    max_help_tab_items              INT NOT NULL DEFAULT 0,
    stop_when_transaction_warning   INT NOT NULL DEFAULT 0,
    allow_empty_csv_fields          INT NOT NULL DEFAULT 0,
    detail_log                      INT NOT NULL DEFAULT 0,
    skip_acc_rule_val               INT NOT NULL DEFAULT 0,
    skip_attr_val                   INT NOT NULL DEFAULT 0
);

-- Batch size per master file and user; the rows with an empty user name hold the defaults.
CREATE TABLE amflbatchsizesetting (
    user_name                       VARCHAR(25) NOT NULL,
    name                            VARCHAR(100) NOT NULL,
    batch_size                      INT NOT NULL DEFAULT 1,
    lock_batch_size                 INT NOT NULL DEFAULT 0,
    PRIMARY KEY (user_name, name)
);

-- Users with path settings of their own.
CREATE TABLE amflpathssetting (
    user_name                       VARCHAR(25) NOT NULL PRIMARY KEY
);

-- Licences, each an encrypted licence text.
CREATE TABLE amfllicence (
    licence                         TEXT NOT NULL
);

-- Custom master-file definitions, which replace the shipped definition of the same name.
CREATE TABLE amfltemplate (
    name                            VARCHAR(100) NOT NULL PRIMARY KEY,
    xml                             TEXT NOT NULL
);

-- Uploaded workbooks waiting for the load server process.
CREATE TABLE amflblob (
    id                              VARCHAR(36) NOT NULL PRIMARY KEY,
    file_name                       VARCHAR(255) NOT NULL,
    blob                            IMAGE
);

-- Generate requests waiting for the generate server process.
CREATE TABLE amflgenerate (
    id                              VARCHAR(36) NOT NULL PRIMARY KEY,
    blob                            IMAGE
);

INSERT INTO amflgeneralsetting (user_name) VALUES ('');

-- The default batch size of each master file of the Masterfiles index (BatchSizeSettingStructure's 1000), not locked.
INSERT INTO amflbatchsizesetting (user_name, name, batch_size) VALUES
    ('', 'Supplier', 1000),
    ('', 'Account', 1000),
    ('', 'Customer', 1000),
    ('', 'CustomerGroup', 1000),
    ('', 'SupplierGroup', 1000),
    ('', 'CustomerFactor', 1000),
    ('', 'SupplierFactor', 1000),
    ('', 'ExchangeRate', 1000),
    ('', 'Balance', 1000),
    ('', 'BalanceValueReference', 1000),
    ('', 'RateValueReference', 1000),
    ('', 'Applicant', 1000),
    ('', 'PayScale', 1000),
    ('', 'PaymentAndDeduction', 1000),
    ('', 'PaymentDispatch', 1000),
    ('', 'HourlyCost', 1000),
    ('', 'Personnel', 1000),
    ('', 'PersonnelEmployment', 1000),
    ('', 'PersonnelRate', 1000),
    ('', 'Rate', 1000),
    ('', 'PersonnelWorkSchedule', 1000),
    ('', 'PersonnelCostDistribution', 1000),
    ('', 'TrainingNeed', 1000),
    ('', 'Position', 1000),
    ('', 'PositionCode', 1000),
    ('', 'Role', 1000),
    ('', 'User', 1000),
    ('', 'Project', 1000),
    ('', 'WorkOrder', 1000),
    ('', 'WorkSchedule', 1000),
    ('', 'Product', 1000),
    ('', 'Course', 1000),
    ('', 'CourseEvent', 1000),
    ('', 'Asset', 1000),
    ('', 'Attribute', 1000),
    ('', 'TransactionDocumentArchive', 1000),
    ('', 'PurchaseOrder', 1000),
    ('', 'SalesOrder', 1000),
    ('', 'GoodsReceived', 1000),
    ('', 'StockEntry', 1000),
    ('', 'StockWithdrawal', 1000),
    ('', 'PostingGl', 1000),
    ('', 'PostingAp', 1000),
    ('', 'PostingAr', 1000),
    ('', 'PurchaseOrderAmendment', 1000),
    ('', 'Requisition', 1000);
