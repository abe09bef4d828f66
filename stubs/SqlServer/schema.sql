-- A stand-in for SQL Server with the budget database, which can't be had here.
-- schema.sql: the plainest tables the code reads (SQLite). Text keys compare case-insensitively, as in SQL Server.

-- logins: checked at LOGIN7; user_id() and suser_sname() read them too
create table s_users (
    uid integer primary key,
    name text not null unique collate nocase,
    password text not null,
    full_name text
);

-- objects (document types, settings objects) by code: obj_id(), obj_code()
create table s_objects (
    link integer primary key,
    code text not null unique collate nocase,
    name text
);

-- settings behind get_val() and get_val_1: a value of a property of an object, for a user (0 = everybody)
create table settings (
    object text not null collate nocase,
    property text not null collate nocase,
    users integer not null default 0,
    value text,
    primary key (object, property, users)
);

-- the navigator tree (exec Navigator): folders and document types
create table navigator (
    link integer primary key,
    link_up integer,
    orders integer not null default 0,
    name text not null,
    code text collate nocase,
    image text
);

-- documents (rem1) and their attributes (rem1_app: a value of an attribute object for a document)
create table rem1 (
    link integer primary key,
    link_up integer,
    object integer not null,
    number text,
    date datetime,
    summa real,
    note text
);

create table rem1_app (
    link integer primary key,
    link_up integer not null,
    object integer not null,
    value text,
    orders integer not null default 0
);

-- links handed to a procedure under a request id (RID)
create table sys_link (
    link integer not null,
    rid text not null collate nocase
);

-- reports and their settings: gate (a print call: its print object and report, and its name, shown as the report's
-- name), object_var (reports, filters, selections, groupings; link_self: the owner), their values per user, records
-- and grouping tree
create table gate (
    link integer primary key,
    object integer,
    object_var integer,
    name text
);

create table object_var (
    link integer primary key,
    object integer,
    name text,
    code text collate nocase,
    orders integer not null default 0,
    users integer,
    link_self integer,
    link_state integer
);

create table object_var_values (
    link integer primary key,
    link_up integer not null,
    property integer,
    value text,
    users integer
);

create table object_var_records (
    link_up integer not null,
    record integer
);

create table object_var_tree (
    link integer primary key,
    link_up integer,
    name text,
    record integer,
    checked integer not null default 0,
    orders integer not null default 0,
    link_self integer
);

-- budget schedule (BR) and obligation limits (LBO) by budget classification code (its parts joined by '.')
create table br_lbo (
    kbk text not null,
    date text not null,
    br real not null default 0,
    lbo real not null default 0
);

-- document settings (DocSettingsService): the properties of a document's settings; their values are rows of
-- settings (object = document code, users = the user, 0 = everybody)
create table doc_settings (
    object text not null collate nocase,
    property text not null collate nocase,
    name text not null,
    type text not null collate nocase,
    users integer not null default 0,
    reset_all integer not null default 0,
    extra text collate nocase,
    orders integer not null default 0,
    primary key (object, property)
);

-- reference lists the REFER settings choose from, with their display formats, and their entries
create table refer_lists (
    code text primary key collate nocase,
    name text,
    fmt_none text,
    fmt_one text,
    fmt_many text,
    fmt_all text
);

create table refer_items (
    list text not null collate nocase,
    link integer not null,
    code text collate nocase,
    name text,
    primary key (list, link)
);

-- the entries checked in a REFER setting, per user (0 = everybody)
create table doc_setting_refers (
    object text not null collate nocase,
    property text not null collate nocase,
    users integer not null default 0,
    link integer not null,
    primary key (object, property, users, link)
);

-- operation automata of OPERATION settings: the automaton, the fields its conditions test, its tree
-- (operations, AND/OR/NOT functions, conditions) and the reference entries a condition checks
create table automats (
    link integer primary key,
    object text not null collate nocase,
    property text not null collate nocase,
    list text collate nocase,
    caption text,
    allow_sql integer not null default 0,
    generated text
);

create table auto_fields (
    automat integer not null,
    orders integer not null default 0,
    name text not null,
    code text not null collate nocase,
    type text,
    vals text
);

create table auto_items (
    link integer primary key,
    automat integer not null,
    parent integer,
    kind text not null,
    num integer,
    code text,
    field text collate nocase,
    func text,
    value text
);

create table auto_checks (
    item integer not null,
    link text not null
);

-- string formats of a document's properties per user (0 = everybody)
create table doc_formats (
    object text not null collate nocase,
    property text not null collate nocase,
    users integer not null default 0,
    caption text,
    format text,
    value text,
    primary key (object, property, users)
);

-- toolbars and menus (exec GET_DOC_MENU): the tool rows of an object's toolbar or of the main menu (code MAIN_MENU).
-- obj_code: the tool's key (in the main menu its first 8 characters give its kind: MENU_BAR a button, MENU_POP a
-- popup); parent_code: the toolbar or popup it sits on (null for the bar itself); script: the plug-in call string;
-- tool_code: the command the plug-in gets as the pressed tool
create table doc_menu (
    link integer primary key,
    code text not null collate nocase,
    obj_code text not null collate nocase,
    parent_code text collate nocase,
    orders integer not null default 0,
    title text,
    script text,
    tool_code text,
    access integer not null default 0,
    in_form integer not null default 0
);

-- document lists: the fields of a document type (exec GET_OBJECT_FIELDS; kind: view - a column of its
-- list, edit - a field of its form; calias: the table the field is in), the aliases of a document's tables by their
-- number (exec EDIT_ALIASES), and the rights a toolbar tool needs (doc_menu.access: 1 - view, 2 - edit; 0 - none)
create table obj_fields (
    object text not null collate nocase,
    kind text not null collate nocase,
    orders integer not null default 0,
    obj_code text,
    field_data text,
    title text,
    calias text,
    class_name text,
    attributes text,
    field_key text
);

create table obj_aliases (
    object text not null collate nocase,
    calias text not null,
    orders integer not null
);

-- the server's remaining web methods
-- values handed to a procedure under a request id (RID): a name (code) with a number (int) or a text (varchar)
create table sys_values (
    rid text not null collate nocase,
    code text collate nocase,
    int integer,
    varchar text
);

-- attributes of correspondents (s_corr_app: a value of an attribute object for the correspondent link_up)
create table s_corr_app (
    link integer primary key,
    link_up integer not null,
    object integer not null,
    value text
);

-- administration: the users' administrator rights (exec admin_users_groups; adm_arm 4 - complex administrator)
create table user_rights (
    uid integer primary key,
    adm_sys integer not null default 0,
    adm_arm integer not null default 0
);

-- the document form (job C3): the rows of a document (rem2: its second table; account2, corr2: their account and
-- correspondent's account, the keys by which RaspExtendEdit groups them), the values a save hands to
-- SAVE, SAVE_DOC and CHECK under a request id (sys_table: table alias, row, field, value), the tools of a document's
-- form (doc_menu.in_form = 1, GET_DOC_MENU @nVisible2 = 1) and the attributes of a form's fields (obj_fields.attributes:
-- <Attr><Ctrl><prop name="...">value</prop></Ctrl></Attr>)
create table rem2 (
    link integer primary key,
    link_up integer not null,
    orders integer not null default 0,
    kbk text,
    summa real,
    note text,
    oper text,
    oper_sname text,
    cdebit text,
    ccredit text,
    oper_sn integer,
    account2 text,
    corr2 text,
    num_bo text,
    dep text,
    div text,
    tgt text,
    exp text,
    item text,
    add_bk text,
    lcl text,
    cdep integer,
    cdiv integer,
    ctgt integer,
    cexp integer,
    citem integer,
    cadd_bk integer,
    clcl integer
);

create table sys_table (
    rid text not null collate nocase,
    calias text not null collate nocase,
    row_num integer not null,
    field text not null collate nocase,
    value text
);

-- electronic signatures (online): the signatures of documents, one per document and user (a detached
-- PKCS#7 signature, base64, of the document's text from SIGNGETTEXT)
create table doc_signs (
    link integer primary key,
    link_up integer not null,
    users integer not null,
    date text not null,
    signature text not null
);

-- electronic exchange
-- formats of the exchange files of an object (EDE import: SIMPLEEOD; EOD file: web_eod_form_text): text lines
-- "TAG=value"; the tag whose field is null starts a document, the others give its fields (number, date as dd.mm.yyyy,
-- summa, corr, note), in the order of orders
create table eod_formats (
    object text not null collate nocase,
    tag text not null,
    field text,
    orders integer not null default 0
);

-- the financial body's revenue records that the 28n export (V_EOD_FO2FNS) sends to the tax offices: by budget account,
-- tax office, administrative-territorial unit (refer_items of the lists BACCOUNT, IMNS, ATE) and income code
-- (rem1 of DICTIONARY_KBK_ALL)
create table fo2fns (
    date text not null,
    baccount integer,
    ifns integer,
    ate integer,
    income integer,
    summa real not null default 0
);

-- document settings (C10): the classes of objects (OBJ_CLASS_ID_M(class), procs/OBJ_CLASS_ID_M.sql, gives
-- the objects of a class, as the dictionary of the automaton's functions (AUTO_OPERATOR_CLASS) asks)
create table obj_classes (
    class text not null collate nocase,
    object integer not null
);

-- marks and modes (C5): the analytic signs of a document type (mask: the LIKE pattern on a document's note
-- by which the automaton AUTOMAT_ANALITIC sets the sign) and the signs of documents (run: 0 - set by a user, n - by
-- the n-th automatic run); the classes of objects (obj_classes above) are read by obj_class_code()
create table analitic_signs (
    link integer primary key,
    object text not null collate nocase,
    name text not null,
    mask text
);

create table doc_analitic (
    link_up integer not null,
    sign integer not null,
    run integer not null default 0,
    primary key (link_up, sign)
);

-- the operation tree (C5): operations with their postings, the entries of the dictionary DICTIONARY_OPER_PROV
-- (LIST; oper_sn: the posting's number in its operation; SELECT_OPER_RELATION: the operations a posting's credit
-- account leads to), and the operation of a document's row (rem2)
create table oper_prov (
    link integer primary key,
    oper text not null collate nocase,
    oper_sname text,
    cdebit text,
    ccredit text,
    oper_sn integer
);

-- the extra forms of a document's plug-ins: the key field of a form's field (obj_fields.field_key: the id of
-- the value chosen from its dictionary), the budget classification's schema (get_bk_fields: the fields of a document's
-- BK rows on the tabs 1-3 of the BK window) and the RBS accounts of budget accounts and correspondents (getRBSaccount)
create table bk_fields (
    tab integer not null,
    tab_name text not null,
    field text not null collate nocase,
    title text,
    orders integer not null default 0
);

create table rbs_accounts (
    account integer not null,
    corr integer not null,
    code text not null,
    name text
);

-- CopyBoToPp (a budget obligation into a payment order's draft): the rows of a document keep the BO's number
-- and the parts of their BK code with their ids (c...); the accounts of correspondents in the treasury (the dictionary
-- DICTIONARY_ACCOUNT_CORR_OFK: an account CACCOUNT of the correspondent CORR, with its treasury account and bank details)
create table account_corr_ofk (
    link integer primary key,
    CACCOUNT integer not null,
    CORR integer not null,
    caccext text,
    cbank text,
    bank_name text,
    ks text,
    ccorr text,
    cppu text,
    CSUMKIND text
);

-- offline signing: the entries of a status object (s_note, as SYS_STAT_EODDOCSTATUS: code, name) and the
-- statuses a document got (rem1_sign: the last one is its status)
create table s_note (
    link integer primary key,
    object integer not null,
    code text collate nocase,
    name text
);

create table rem1_sign (
    link integer primary key,
    link_up integer not null,
    stat integer
);

-- account state (C9): the accounts a state is evaluated for, handed under a request id (account, budget
-- account, correspondent), and the movements of personal accounts (refer_items of DICTIONARY_PERSONAL_ACCOUNT) by the
-- parts of their budget classification codes (dep, div, tgt, exp, item, add_bk, lcl): incoming and outgoing sums, the
-- document of a movement and the budget obligation (rem1 of DOCUMENTS_7700022) a payment executes
create table sys_control_corr_acc (
    rid text not null collate nocase,
    account integer,
    baccount integer,
    corr integer
);

create table acc_moves (
    link integer primary key,
    account integer not null,
    date text not null,
    dep integer,
    div integer,
    tgt integer,
    exp integer,
    item integer,
    add_bk integer,
    lcl integer,
    income real not null default 0,
    outgo real not null default 0,
    doc integer,
    bo integer,
    note text
);
