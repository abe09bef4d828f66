-- A stand-in for SQL Server with the budget database, which can't be had here.
-- seed.sql: a small demo data set.

insert into s_users (uid, name, password, full_name) values
    (1, 'budget', 'budget', 'Пользователь бюджета');

insert into s_objects (link, code, name) values
    (1, 'PROJECT', 'Проект'),
    (2, 'DOCUMENTS_0401060', 'Платёжные поручения'),
    (3, 'DOCUMENTS_7700022', 'Бюджетные обязательства'),
    (4, 'DICTIONARY_CORR', 'Корреспонденты'),
    (5, 'DICTIONARY_ACCOUNT', 'Лицевые счета');

insert into settings (object, property, users, value) values
    ('PROJECT', 'RELEASE_NUMBER', 0, '3.0.1.6');

-- link_up null: a root folder; code: the document type or dictionary a leaf opens
insert into navigator (link, link_up, orders, name, code, image) values
    (1, null, 1, 'Документы', null, 'folder'),
    (2, 1, 1, 'Платёжные поручения', 'DOCUMENTS_0401060', 'document'),
    (3, 1, 2, 'Бюджетные обязательства', 'DOCUMENTS_7700022', 'document'),
    (4, null, 2, 'Справочники', null, 'folder'),
    (5, 4, 1, 'Корреспонденты', 'DICTIONARY_CORR', 'dictionary'),
    (6, 4, 2, 'Лицевые счета', 'DICTIONARY_ACCOUNT', 'dictionary');

-- primary documents: files attached to documents (stored in the web root's uploads folder, NASTR_PRIMARY_DOC_STORAGE = 1)
insert into s_objects (link, code, name) values
    (20, 'DOCUMENTS_PRIMARY', 'Первичные документы'),
    (21, 'DOCUMENTS_PRIMARY_TRADE', 'Первичные документы торговых операций'),
    (22, 'URL_PRIMARY_IMAGE', 'Путь к файлу первичного документа'),
    (23, 'NASTR_PRIMARY_DOC_STORAGE', 'Хранилище первичных документов'),
    (24, 'NASTR_WORK_DATE', 'Рабочая дата');

insert into settings (object, property, users, value) values
    ('NASTR_PRIMARY_DOC_STORAGE', 'CASE_VALUE', 0, '1');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (101, null, 2, '1', '2026-12-01 00:00:00.000', 1500.5, 'Оплата по договору 12'),
    (102, null, 2, '2', '2026-12-02 00:00:00.000', 320, 'Оплата услуг связи');

-- a report (printing of payment orders) with one selection and a grouping by two fields
insert into s_objects (link, code, name) values
    (40, 'SQUERY_PRINT_PP', 'Печать платёжных поручений'),
    (41, 'SQUERY_FILTER', 'Фильтр отчета'),
    (42, 'SQUERY_OTBOR', 'Отбор отчета'),
    (43, 'SQUERY_USER_OTBOR', 'Отбор пользователя'),
    (44, 'SQUERY_OTBOR_CHECK', 'Отмеченные значения отбора'),
    (45, 'SQUERY_OTBOR_VALUE', 'Значение отбора'),
    (46, 'SQUERY_NASTR_CODE', 'Код настройки'),
    (47, 'SQUERY_NASTR_VALUE', 'Значение настройки'),
    (48, 'SQUERY_NASTR_OBJECT', 'Элемент настройки'),
    (49, 'SQUERY_NASTR_SOURCE', 'Источник настройки'),
    (50, 'SQUERY_USER_VARIANT', 'Вариант пользователя'),
    (51, 'SQUERY_GROUP', 'Группировка'),
    (52, 'SQUERY_FIELD_CODE', 'Поле группировки');

insert into gate (link, object, object_var) values (1, 40, 200);

insert into object_var (link, object, name, code, orders, users, link_self, link_state) values
    (200, 40, 'Реестр платёжных поручений', 'REP_PP_REESTR', 1, null, null, null),
    (201, 42, 'Корреспондент', null, 1, null, 200, null),
    (202, 51, 'Группировка', null, 2, null, 200, null),
    (203, 52, 'Дата', null, 1, null, 202, null),
    (204, 52, 'Корреспондент', null, 2, null, 202, null);

insert into object_var_values (link_up, property, value, users) values
    (203, 52, 'date', null),
    (204, 52, 'corr', null);

insert into object_var_records (link_up, record) values (201, 4);

insert into object_var_tree (link, link_up, name, record, checked, orders) values
    (1, 202, 'Дата', 203, 1, 1),
    (2, 202, 'Корреспондент', 204, 0, 2);

insert into br_lbo (kbk, date, br, lbo) values
    ('01.02.0001', '2026-01-01', 100000, 80000),
    ('01.02.0001', '2026-06-01', 20000, 10000),
    ('01.03.0002', '2026-01-01', 5000, 5000);

-- document settings (DocSettingsService): payment orders have a reference property (correspondents, per user)
-- and an operation property (the automaton choosing the accounting operation)
insert into doc_settings (object, property, name, type, users, reset_all, extra, orders) values
    ('DOCUMENTS_0401060', 'CORR_FILTER', 'Корреспонденты в списке', 'REFER', 1, 1, 'DICTIONARY_CORR', 1),
    ('DOCUMENTS_0401060', 'AUTOMAT', 'Автомат операций', 'OPERATION', 0, 0, '', 2);

insert into refer_lists (code, name, fmt_none, fmt_one, fmt_many, fmt_all) values
    ('DICTIONARY_CORR', 'Корреспонденты', 'Не выбрано', '{NAME}', 'Выбрано: ', 'Все'),
    ('DICTIONARY_OPERATIONS', 'Операции', 'Не выбрано', '{NAME}', 'Выбрано: ', 'Все');

insert into refer_items (list, link, code, name) values
    ('DICTIONARY_CORR', 1, '001', 'ООО "Ромашка"'),
    ('DICTIONARY_CORR', 2, '002', 'ИП Иванов'),
    ('DICTIONARY_CORR', 3, '003', 'МУП "Водоканал"'),
    ('DICTIONARY_OPERATIONS', 101, '101', 'Оплата поставщику'),
    ('DICTIONARY_OPERATIONS', 102, '102', 'Перечисление налога');

insert into settings (object, property, users, value) values
    ('DOCUMENTS_0401060', 'CORR_FILTER', 0, 'ООО "Ромашка"'),
    ('DOCUMENTS_0401060', 'AUTOMAT', 0, '1 - 101 Оплата поставщику');

insert into doc_setting_refers (object, property, users, link) values
    ('DOCUMENTS_0401060', 'CORR_FILTER', 0, 1);

insert into automats (link, object, property, list, caption, allow_sql) values
    (1, 'DOCUMENTS_0401060', 'AUTOMAT', 'DICTIONARY_OPERATIONS', 'Автомат операций платёжного поручения', 1);

insert into auto_fields (automat, orders, name, code, type, vals) values
    (1, 1, 'Сумма', 'SUMMA', 'Числовое значение', ''),
    (1, 2, 'Очередность', 'QUEUE', 'Список значений', 'первая,вторая,пятая'),
    (1, 3, 'Корреспондент', 'CORR', 'Справочник', 'DICTIONARY_CORR');

-- operation 1 (101): sum over 1000 and the correspondent is one of the checked entries
insert into auto_items (link, automat, parent, kind, num, code, field, func, value) values
    (1, 1, null, 'OPERATION', 1, '101', null, null, null),
    (2, 1, 1, 'AUTO_OPERATOR_AND', null, null, null, null, null),
    (3, 1, 2, 'AUTO_EXPR', null, null, 'SUMMA', '>', '1000'),
    (4, 1, 2, 'AUTO_EXPR', null, null, 'CORR', '=', 'ООО "Ромашка"');

insert into auto_checks (item, link) values
    (4, '1');

-- the main menu (GET_DOC_MENU 'MAIN_MENU'): Окно (обычные окна, вкладки), Справка (о программе)
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code) values
    (1, 'MAIN_MENU', 'MAIN_MENU', null, 0, 'Главное меню', null, null),
    (2, 'MAIN_MENU', 'MENU_POP_WINDOW', 'MAIN_MENU', 1, 'Окно', null, null),
    (3, 'MAIN_MENU', 'MENU_BAR_MDS_DEFAULT', 'MENU_POP_WINDOW', 1, 'Обычные окна', 'SmartBudget.FormMenuCommand', 'mds_default'),
    (4, 'MAIN_MENU', 'MENU_BAR_MDS_TABBED', 'MENU_POP_WINDOW', 2, 'Вкладки', 'SmartBudget.FormMenuCommand', 'mds_tabbed'),
    (5, 'MAIN_MENU', 'MENU_POP_HELP', 'MAIN_MENU', 2, 'Справка', null, null),
    (6, 'MAIN_MENU', 'MENU_BAR_INFO', 'MENU_POP_HELP', 1, 'О программе', 'SmartBudget.Info', null);

-- document lists (issue 8): payment orders (DOCUMENTS_0401060) and budget obligations (DOCUMENTS_7700022) with the
-- fields of their lists and forms, a few documents of each, and their toolbars
insert into s_objects (link, code, name) values
    (60, 'ATTR_CORR', 'Получатель'),
    (61, 'ATTR_KBK', 'Код бюджетной классификации');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (103, null, 2, '3', '2026-12-03 00:00:00.000', 7200, 'Аренда помещения за декабрь'),
    (201, null, 3, 'БО-1', '2026-11-20 00:00:00.000', 50000, 'Договор поставки 12'),
    (202, null, 3, 'БО-2', '2026-11-25 00:00:00.000', 12000, 'Договор на услуги связи'),
    (203, null, 3, 'БО-3', '2026-12-01 00:00:00.000', 86400, 'Договор аренды 5');

insert into rem1_app (link_up, object, value) values
    (101, 60, 'ООО "Ромашка"'),
    (102, 60, 'ПАО "Связь"'),
    (103, 60, 'ИП Иванов'),
    (201, 61, '01.02.0001'),
    (202, 61, '01.03.0002'),
    (203, 61, '01.02.0001');

insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_0401060', 'pp', 1),
    ('DOCUMENTS_7700022', 'bo', 1);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name) values
    ('DOCUMENTS_0401060', 'view', 1, 'NUMBER', 'number', 'Номер', 'pp', null),
    ('DOCUMENTS_0401060', 'view', 2, 'DATE', 'date', 'Дата', 'pp', null),
    ('DOCUMENTS_0401060', 'view', 3, 'SUMMA', 'summa', 'Сумма', 'pp', null),
    ('DOCUMENTS_0401060', 'view', 4, 'CORR', 'corr', 'Получатель', 'pp', null),
    ('DOCUMENTS_0401060', 'view', 5, 'NOTE', 'note', 'Назначение платежа', 'pp', null),
    ('DOCUMENTS_0401060', 'edit', 1, 'NUMBER', 'number', 'Номер', 'pp', 'TEXT_CLASS'),
    ('DOCUMENTS_0401060', 'edit', 2, 'DATE', 'date', 'Дата', 'pp', 'DATE_CLASS'),
    ('DOCUMENTS_0401060', 'edit', 3, 'SUMMA', 'summa', 'Сумма', 'pp', 'NUMBER_CLASS'),
    ('DOCUMENTS_0401060', 'edit', 4, 'CORR', 'corr', 'Получатель', 'pp', 'TEXT_CLASS'),
    ('DOCUMENTS_0401060', 'edit', 5, 'NOTE', 'note', 'Назначение платежа', 'pp', 'TEXT_CLASS'),
    ('DOCUMENTS_7700022', 'view', 1, 'NUMBER', 'number', 'Номер БО', 'bo', null),
    ('DOCUMENTS_7700022', 'view', 2, 'DATE', 'date', 'Дата', 'bo', null),
    ('DOCUMENTS_7700022', 'view', 3, 'KBK', 'kbk', 'КБК', 'bo', null),
    ('DOCUMENTS_7700022', 'view', 4, 'SUMMA', 'summa', 'Сумма обязательства', 'bo', null),
    ('DOCUMENTS_7700022', 'view', 5, 'NOTE', 'note', 'Основание', 'bo', null),
    ('DOCUMENTS_7700022', 'edit', 1, 'NUMBER', 'number', 'Номер БО', 'bo', 'TEXT_CLASS'),
    ('DOCUMENTS_7700022', 'edit', 2, 'DATE', 'date', 'Дата', 'bo', 'DATE_CLASS'),
    ('DOCUMENTS_7700022', 'edit', 3, 'KBK', 'kbk', 'КБК', 'bo', 'TEXT_CLASS'),
    ('DOCUMENTS_7700022', 'edit', 4, 'SUMMA', 'summa', 'Сумма обязательства', 'bo', 'NUMBER_CLASS'),
    ('DOCUMENTS_7700022', 'edit', 5, 'NOTE', 'note', 'Основание', 'bo', 'TEXT_CLASS');

-- toolbars of the lists (GET_DOC_MENU '<code>'): refresh, checks, export and printing of the lines, deleting
-- local documents (needs the right to edit)
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (101, 'DOCUMENTS_0401060', 'DOCUMENTS_0401060', null, 0, 'Платёжные поручения', null, null, 0),
    (102, 'DOCUMENTS_0401060', 'BUTTON_REFRESH', 'DOCUMENTS_0401060', 1, 'Обновить', 'SmartBudget.RefreshDocumentList', null, 1),
    (103, 'DOCUMENTS_0401060', 'BUTTON_GALKA', 'DOCUMENTS_0401060', 2, 'Отметить', null, null, 0),
    (104, 'DOCUMENTS_0401060', 'BUTTON_MARK_ALL', 'BUTTON_GALKA', 1, 'Отметить все', 'SmartBudget.CheckDocuments(''ALL'')', null, 0),
    (105, 'DOCUMENTS_0401060', 'BUTTON_MARK_TILL_CURRENT', 'BUTTON_GALKA', 2, 'Отметить до текущего', 'SmartBudget.CheckDocuments(''TILL_CURRENT'')', null, 0),
    (106, 'DOCUMENTS_0401060', 'BUTTON_MARK_FROM_CURRENT', 'BUTTON_GALKA', 3, 'Отметить от текущего', 'SmartBudget.CheckDocuments(''FROM_CURRENT'')', null, 0),
    (107, 'DOCUMENTS_0401060', 'BUTTON_MARK_BETWEEN', 'BUTTON_GALKA', 4, 'Отметить между отмеченными', 'SmartBudget.CheckDocuments(''BETWEEN'')', null, 0),
    (108, 'DOCUMENTS_0401060', 'BUTTON_INVERSE', 'BUTTON_GALKA', 5, 'Инвертировать отметки', 'SmartBudget.CheckDocuments(''INVERSE'')', null, 0),
    (109, 'DOCUMENTS_0401060', 'BUTTON_UNMARK', 'DOCUMENTS_0401060', 3, 'Снять отметки', 'SmartBudget.CheckDocuments(''NONE'')', null, 0),
    (110, 'DOCUMENTS_0401060', 'BUTTON_EXPORT', 'DOCUMENTS_0401060', 4, 'Список в Excel', 'SmartBudget.ExportListToExcell', null, 1),
    (111, 'DOCUMENTS_0401060', 'BUTTON_PRINT_LINES', 'DOCUMENTS_0401060', 5, 'Отмеченные в Excel', 'SmartBudget.PrintLines', null, 1),
    (112, 'DOCUMENTS_0401060', 'BUTTON_DEL_LOCAL', 'DOCUMENTS_0401060', 6, 'Удалить локальные', 'SmartBudget.DeleteLocalDocuments', null, 2),
    (121, 'DOCUMENTS_7700022', 'DOCUMENTS_7700022', null, 0, 'Бюджетные обязательства', null, null, 0),
    (122, 'DOCUMENTS_7700022', 'BUTTON_REFRESH', 'DOCUMENTS_7700022', 1, 'Обновить', 'SmartBudget.RefreshDocumentList', null, 1),
    (123, 'DOCUMENTS_7700022', 'BUTTON_MARK_ALL', 'DOCUMENTS_7700022', 2, 'Отметить все', 'SmartBudget.CheckDocuments(''ALL'')', null, 0),
    (124, 'DOCUMENTS_7700022', 'BUTTON_INVERSE', 'DOCUMENTS_7700022', 3, 'Инвертировать отметки', 'SmartBudget.CheckDocuments(''INVERSE'')', null, 0),
    (125, 'DOCUMENTS_7700022', 'BUTTON_EXPORT', 'DOCUMENTS_7700022', 4, 'Список в Excel', 'SmartBudget.ExportListToExcell', null, 1),
    (126, 'DOCUMENTS_7700022', 'BUTTON_PRINT_LINES', 'DOCUMENTS_7700022', 5, 'Отмеченные в Excel', 'SmartBudget.PrintLines', null, 1);

-- issue 22: the server's remaining web methods
-- two payment orders of this job's tests; 22002 may not be changed (its ATTR_EDIT_LOCK reason, DOC_EDIT_FLAGS)
insert into s_objects (link, code, name) values
    (22000, 'ATTR_EDIT_LOCK', 'Причина запрета изменения'),
    (22001, 'COLUMN_DICT_CORR_FIO_BOSS', 'ФИО руководителя'),
    (22002, 'COLUMN_DICT_CORR_FIO_BUH', 'ФИО главного бухгалтера'),
    (22003, 'REFERENCE_BUH_DOL', 'Должность главного бухгалтера'),
    (22004, 'REFERENCE_BOSS_DOL', 'Должность руководителя');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (22001, null, 2, '22-1', '2026-12-14 00:00:00.000', 640, 'Оплата канцтоваров'),
    (22002, null, 2, '22-2', '2026-12-14 00:00:00.000', 2100, 'Оплата связи за ноябрь');

insert into rem1_app (link_up, object, value) values
    (22001, 60, 'ООО "Ромашка"'),
    (22002, 60, 'ПАО "Связь"'),
    (22002, 22000, 'Документ подписан и отправлен в банк');

-- the heads of the correspondent 1 (ООО "Ромашка") and the maker of the print forms (SetAddAttr)
insert into s_corr_app (link, link_up, object, value) values
    (22001, 1, 22001, '  Петров Пётр Петрович'),
    (22002, 1, 22002, 'Смирнова Анна Ивановна'),
    (22003, 1, 22003, 'Главный бухгалтер'),
    (22004, 1, 22004, 'Генеральный директор');

-- the complex's fields (GET_OBJECT_FIELDS 'PROJECT')
insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name) values
    ('PROJECT', 'edit', 1, 'PROJECT_NAME', 'name', 'Наименование комплекса', 'project', 'TEXT_CLASS'),
    ('PROJECT', 'edit', 2, 'RELEASE_NUMBER', 'release', 'Номер релиза', 'project', 'TEXT_CLASS');

-- settings: the maker of the print forms; the payment order's init mode (a mode of DOC_ALL_MODE_EXEC) and
-- auto-numbering (on for the user budget only); the search of correspondents for payment orders and the dictionary's
-- method; the SQL that saves primary images (EXECUTE_SQL_OBJECTS, run after the caller's SQL, which fills #exec_doc)
insert into settings (object, property, users, value) values
    ('NASTR_REPORT_USER_MAKER', 'CHAR_VALUE', 0, 'Кузнецова Мария Сергеевна'),
    ('NASTR_REPORT_USER_DOL', 'CHAR_VALUE', 0, 'Экономист'),
    ('NASTR_REPORT_USER_PHONE', 'CHAR_VALUE', 0, '+7 (495) 123-45-67'),
    ('DOCUMENTS_0401060', 'OBJECT_INIT_METHOD', 0, 'FILL_FROM_BO'),
    ('DOCUMENTS_0401060', 'NASTR_AUTO_NUMBER', 0, '0'),
    ('DOCUMENTS_0401060', 'NASTR_AUTO_NUMBER', 1, '1'),
    ('SEARCH_CORR', 'DOCUMENTS_0401060', 0, 'DICTIONARY_CORR'),
    ('DICTIONARY_CORR', 'CONTROL_DICT_METHOD', 0, 'SELECT_DICT_CORR'),
    ('DOCUMENTS_PRIMARY', 'EXECUTE_SQL_OBJECTS', 0, 'insert into rem1_app (link_up, object, value) select link, dbo.obj_id(''URL_PRIMARY_IMAGE''), path from #exec_doc '
        || 'select ''<p>Сохранено образов: '' + convert(varchar(10), @@ROWCOUNT) + ''</p>'' as HTMLCODE, 0 as RESULT');

-- the format of the payment order's sum for everybody
insert into doc_formats (object, property, users, caption, format, value) values
    ('DOCUMENTS_0401060', 'SUMMA', 0, 'Сумма', '# ##0.00', '1 500.50');

-- issue 20: attached (primary) documents, scanner input, administration, personal accounts
-- a payment order for this job's tests and tries; attached documents (DOCUMENTS_PRIMARY, link_up: the document) keep
-- the file's path in the storage (URL_PRIMARY_IMAGE) and its name on the client (ATTR_FILE_NAME)
insert into s_objects (link, code, name) values
    (20001, 'ATTR_FILE_NAME', 'Имя файла первичного документа');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (20001, null, 2, '20-1', '2026-12-10 00:00:00.000', 980, 'Оплата сканера платежек');

insert into rem1_app (link_up, object, value) values
    (20001, 60, 'ООО "Ромашка"');

insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_PRIMARY', 'pd', 1);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name) values
    ('DOCUMENTS_PRIMARY', 'view', 1, 'FILENAME', 'filename', 'Файл', 'pd', null),
    ('DOCUMENTS_PRIMARY', 'view', 2, 'DATE', 'date', 'Дата', 'pd', null),
    ('DOCUMENTS_PRIMARY', 'view', 3, 'NOTE', 'note', 'Примечание', 'pd', null);

-- the payment orders' tools: their attached documents, input from the payment scanner; the attached documents'
-- toolbar: view one, delete the checked ones
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (20001, 'DOCUMENTS_0401060', 'X401003_SHOW', 'DOCUMENTS_0401060', 20, 'Первичные документы', 'SmartBudget.ViewPrimaryDocument', null, 1),
    (20002, 'DOCUMENTS_0401060', 'BUTTON_SCAN', 'DOCUMENTS_0401060', 21, 'Ввод со сканера', 'SmartBudget.ScannerInput', null, 2),
    (20010, 'DOCUMENTS_PRIMARY', 'DOCUMENTS_PRIMARY', null, 0, 'Первичные документы', null, null, 0),
    (20011, 'DOCUMENTS_PRIMARY', 'BUTTON_REFRESH', 'DOCUMENTS_PRIMARY', 1, 'Обновить', 'SmartBudget.RefreshDocumentList', null, 1),
    (20012, 'DOCUMENTS_PRIMARY', 'BUTTON_GALKA', 'DOCUMENTS_PRIMARY', 2, 'Отметить все', 'SmartBudget.CheckDocuments(''ALL'')', null, 0),
    (20013, 'DOCUMENTS_PRIMARY', 'BUTTON_UNMARK', 'DOCUMENTS_PRIMARY', 3, 'Снять отметки', 'SmartBudget.CheckDocuments(''NONE'')', null, 0),
    (20014, 'DOCUMENTS_PRIMARY', 'BUTTON_VIEW', 'DOCUMENTS_PRIMARY', 4, 'Просмотр', 'SmartBudget.ViewPrimaryDocument', null, 1),
    (20015, 'DOCUMENTS_PRIMARY', 'BUTTON_DELETE', 'DOCUMENTS_PRIMARY', 5, 'Удалить', 'SmartBudget.DeleteDocuments', null, 2);

-- the main menu: Администрирование (SmartBudget.Administration, the operations by the command's code)
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code) values
    (20020, 'MAIN_MENU', 'MENU_POP_ADMIN', 'MAIN_MENU', 3, 'Администрирование', null, null),
    (20021, 'MAIN_MENU', 'MENU_BAR_ADMIN_CACHE', 'MENU_POP_ADMIN', 1, 'Сбросить кэш клиентов', 'SmartBudget.Administration', 'clear_cache'),
    (20022, 'MAIN_MENU', 'MENU_BAR_ADMIN_TEMP', 'MENU_POP_ADMIN', 2, 'Очистить временные файлы', 'SmartBudget.Administration', 'clear_temp'),
    (20023, 'MAIN_MENU', 'MENU_BAR_ADMIN_PRIMARY', 'MENU_POP_ADMIN', 3, 'Проверить файлы первичных документов', 'SmartBudget.Administration', 'check_primary');

-- budget is a complex administrator; clerk has no administrator rights
insert into s_users (uid, name, password, full_name) values
    (20001, 'clerk', 'clerk', 'Операционист');

insert into user_rights (uid, adm_sys, adm_arm) values
    (1, 1, 4);

-- personal accounts (corr_user_data()); the default one is a record of NASTR_DEFAULT_PERSONAL_ACCOUNT (SET_TFD)
insert into refer_lists (code, name, fmt_none, fmt_one, fmt_many, fmt_all) values
    ('DICTIONARY_PERSONAL_ACCOUNT', 'Лицевые счета', 'Не выбрано', '{NAME}', 'Выбрано: ', 'Все');

insert into refer_items (list, link, code, name) values
    ('DICTIONARY_PERSONAL_ACCOUNT', 20001, '03201001', 'Лицевой счет учреждения'),
    ('DICTIONARY_PERSONAL_ACCOUNT', 20002, '05201002', 'Лицевой счет для учета средств во временном распоряжении');

-- issue 17: printing (PrintReestr). Payment orders print through a report (PRINT_OBJECT_METHOD m_print_sq: gate 17001,
-- report REP_PP_CHECKED: the documents of its selection "Документы", a date setting, a grouping, two saved variants
-- of user 1); budget obligations print directly by their SQL_PRINT (reportData maps DOCUMENTS_7700022 to
-- DOCUMENTS_0520713). Templates: NEW_REP/<name>.xml of the web root.
insert into s_objects (link, code, name) values
    (17000, 'SQUERY_REPORT', 'Шаблон отчета'),
    (17001, 'QUERY_REPORT', 'Шаблон отчета старого вида'),
    (17002, 'SQUERY_NASTR', 'Настройка отчета');

insert into gate (link, object, object_var, name) values (17001, 40, 17010, 'Реестр отмеченных платёжных поручений');

insert into object_var (link, object, name, code, orders, users, link_self, link_state) values
    (17010, 40, 'Реестр отмеченных платёжных поручений', 'REP_PP_CHECKED', 1, null, null, null),
    (17011, 42, 'Документы', null, 1, null, 17010, null),
    (17012, 17002, 'Дата реестра', null, 2, null, 17010, null),
    (17013, 51, 'Группировка', null, 3, null, 17010, null),
    (17014, 52, 'Получатель', null, 1, null, 17013, null),
    (17015, 52, 'Дата', null, 2, null, 17013, null),
    (17020, 41, 'Основной вариант', null, 2, 1, 17010, null),
    (17021, 43, 'Документы', null, 1, 1, 17020, 17011),
    (17022, 41, 'Вариант бухгалтерии', null, 1, 1, 17010, null),
    (17023, 43, 'Документы', null, 1, 1, 17022, 17011);

insert into object_var_values (link_up, property, value, users) values
    (17010, 17000, '"REESTR_PP"', null),
    (17012, 46, 'date_rep', null),
    (17012, 48, 'DATEBOX', null),
    (17012, 49, '', null),
    (17014, 52, 'corr', null),
    (17015, 52, 'date', null),
    (17021, 44, '', 1),
    (17021, 45, '', 1),
    (17023, 44, '', 1),
    (17023, 45, '', 1);

insert into object_var_tree (link, link_up, name, record, checked, orders) values
    (17001, 17013, 'Получатель', 17014, 0, 1),
    (17002, 17013, 'Дата', 17015, 0, 2);

insert into settings (object, property, users, value) values
    ('DOCUMENTS_0401060', 'PRINT_OBJECT_METHOD', 0, 'm_print_sq(17001,"REP_PP_CHECKED")'),
    ('DOCUMENTS_0520713', 'NASTR_XL_SHABLON', 0, '[REESTR_BO]'),
    ('DOCUMENTS_0520713', 'SQL_PRINT', 0, 'select r.link, r.number, substring(r.date, 9, 2) + ''.'' + substring(r.date, 6, 2) + ''.'' + substring(r.date, 1, 4) as date, r.summa, (select a.value from rem1_app a where a.link_up = r.link and a.object = dbo.obj_id(''ATTR_KBK'')) as kbk, r.note from rem1 r, sys_link s where s.rid = @RID and s.link = r.link order by r.link'),
    ('NASTR_ORG', 'NAME', 0, 'Финансовое управление'),
    ('NASTR_ORG', 'INN', 0, '7701000017'),
    ('NASTR_ORG', 'CODE_ORFK', 0, '7300'),
    ('NASTR_ORG', 'CODE', 0, '01017'),
    ('NASTR_PRINT', 'Rep_Place', 0, 'г. Москва');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (17001, 'DOCUMENTS_0401060', 'BUTTON_PRINT_REESTR', 'DOCUMENTS_0401060', 7, 'Печать реестра', 'SmartBudget.PrintReestr', null, 1),
    (17002, 'DOCUMENTS_7700022', 'BUTTON_PRINT_REESTR', 'DOCUMENTS_7700022', 6, 'Печать реестра', 'SmartBudget.PrintReestr', null, 1);

-- issue 11: the document form (job C3): payment orders get a table of rows (alias pp_rows: КБК, сумма, назначение),
-- the recipient chosen from the dictionary of correspondents, required fields, the tools of their form (in_form = 1)
-- and a list button "Создать"; the list columns of the dictionaries of correspondents and KBK codes (their entries:
-- refer_items); two payment orders of this issue's tests
insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_0401060', 'pp_rows', 2);

update obj_fields set attributes = '<Attr><Ctrl><prop name="required">true</prop></Ctrl></Attr>'
where object = 'DOCUMENTS_0401060' and kind = 'edit' and field_data in ('number', 'date', 'summa');

update obj_fields set class_name = 'DICT_CLASS', attributes = '<Attr><Ctrl><prop name="dictionary">DICTIONARY_CORR</prop><prop name="dictfields">note</prop><prop name="columnsfields">1.corr</prop></Ctrl></Attr>'
where object = 'DOCUMENTS_0401060' and kind = 'edit' and field_data = 'corr';

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_0401060', 'edit', 6, 'GRID_ROWS', '', 'Расшифровка', 'pp_rows', 'GRID_CLASS', '<Attr><Ctrl><prop name="height">140</prop><prop name="extendtoright">true</prop><prop name="extendtobottom">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 7, 'KBK', 'kbk', 'КБК', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 8, 'SUMMA', 'summa', 'Сумма', 'pp_rows', 'NUMBER_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 9, 'NOTE', 'note', 'Назначение', 'pp_rows', 'TEXT_CLASS', null),
    ('DICTIONARY_CORR', 'view', 1, 'NUMBER', 'number', 'Код', null, null, null),
    ('DICTIONARY_CORR', 'view', 2, 'NOTE', 'note', 'Наименование', null, null, null),
    ('DICTIONARY_KBK', 'view', 1, 'NUMBER', 'number', 'КБК', null, null, null),
    ('DICTIONARY_KBK', 'view', 2, 'NOTE', 'note', 'Наименование', null, null, null);

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (11010, null, 2, '11-1', '2026-12-10 00:00:00.000', 2500, 'Оплата по счету 11-1'),
    (11020, null, 2, '11-2', '2026-12-11 00:00:00.000', 900, 'Оплата по счету 11-2');

insert into rem1_app (link_up, object, value) values
    (11010, 60, 'ИП Иванов'),
    (11020, 60, 'МУП "Водоканал"');

insert into rem2 (link, link_up, orders, kbk, summa, note) values
    (11011, 11010, 0, '01.02.0001', 2500, 'Поставка по счету 11-1');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access, in_form) values
    (11001, 'DOCUMENTS_0401060', 'BUTTON_NEW', 'DOCUMENTS_0401060', 7, 'Создать', 'SmartBudget.Form_doc(''DOCUMENTS_0401060'')', null, 2, 0),
    (11002, 'DOCUMENTS_0401060', 'DOCUMENT_0401060', null, 0, 'Платёжное поручение', null, null, 0, 1),
    (11003, 'DOCUMENTS_0401060', 'BUTTON_SAVE', 'DOCUMENT_0401060', 1, 'Сохранить', 'SmartBudget.AddDocSaveEx', null, 2, 1),
    (11004, 'DOCUMENTS_0401060', 'BUTTON_SAVE_NOCHECK', 'DOCUMENT_0401060', 2, 'Сохранить без контроля', 'SmartBudget.AddDocSave', null, 2, 1),
    (11005, 'DOCUMENTS_0401060', 'BUTTON_SAVE_EDIT', 'DOCUMENT_0401060', 3, 'Сохранить изменения', 'SmartBudget.EditDocSave(''1'',''link'')', null, 2, 1),
    (11006, 'DOCUMENTS_0401060', 'BUTTON_ADD_LINE', 'DOCUMENT_0401060', 4, 'Добавить строку', 'SmartBudget.AddLine', null, 2, 1),
    (11007, 'DOCUMENTS_0401060', 'BUTTON_DEL_LINE', 'DOCUMENT_0401060', 5, 'Удалить строку', 'SmartBudget.DelLine', null, 2, 1),
    (11008, 'DOCUMENTS_0401060', 'BUTTON_ADD_KBK', 'DOCUMENT_0401060', 6, 'Добавить КБК', 'SmartBudget.AddDocAlias(''2'',''DICTIONARY_KBK'',''number,note'',''2.kbk,2.note'','''',''Выбор КБК'')', null, 2, 1),
    (11009, 'DOCUMENTS_0401060', 'BUTTON_EDIT_KBK', 'DOCUMENT_0401060', 7, 'Изменить КБК', 'SmartBudget.EditDocAlias(''2'',''DICTIONARY_KBK'',''number,note'',''2.kbk,2.note'','''',''Выбор КБК'')', null, 2, 1),
    (11010, 'DOCUMENTS_0401060', 'BUTTON_CLEAR_ROWS', 'DOCUMENT_0401060', 8, 'Очистить расшифровку', 'SmartBudget.DelDocAlias(''2'')', null, 2, 1);

-- issue 15: electronic signatures (online): signing in use (NASTR_USE_EDS), crypto settings (GCrSts: no certificate
-- id - the user chooses one by the filter, the provider, the filter's OID - e-mail protection), a user who does not
-- sign, two payment orders to sign, and the list's tool that opens their signatures
insert into s_users (uid, name, password, full_name) values
    (15001, 'nosign', 'nosign', 'Пользователь без ЭЦП');

insert into settings (object, property, users, value) values
    ('NASTR_USE_EDS', 'CASE_VALUE', 0, '1#Да'),
    ('NASTR_USE_EDS', 'CASE_VALUE', 15001, '0#Нет'),
    ('NASTR_EDS_KEYID', 'CHAR_VALUE', 0, ''),
    ('NASTR_ALGO_CRYPT', 'CASE_VALUE', 0, '24#RSA, SHA-256'),
    ('NASTR_EDS_OID', 'CHAR_VALUE', 0, '1.3.6.1.5.5.7.3.4');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (15001, null, 2, '15-1', '2026-12-10 00:00:00.000', 4100, 'Оплата по договору 15 (к подписи)'),
    (15002, null, 2, '15-2', '2026-12-11 00:00:00.000', 950.75, 'Оплата услуг по договору 15 (к подписи)');

insert into rem1_app (link_up, object, value) values
    (15001, 60, 'ООО "Ромашка"'),
    (15002, 60, 'МУП "Водоканал"');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (15001, 'DOCUMENTS_0401060', 'BUTTON_CRYPTO', 'DOCUMENTS_0401060', 7, 'ЭЦП', 'SmartBudget.SignDocuments', null, 2);

-- issue 16: electronic exchange. The format of payment orders' exchange files (a document: ДОКУМЕНТ=..., then НОМЕР=,
-- ДАТА=dd.mm.yyyy, СУММА=, ПОЛУЧАТЕЛЬ=, НАЗНАЧЕНИЕ=), their toolbar's import and EOD file buttons, the main menu's
-- 28n export, the settings the exchange methods read (GRlSt, GPS), and the 28n dictionaries with revenue records
insert into eod_formats (object, tag, field, orders) values
    ('DOCUMENTS_0401060', 'ДОКУМЕНТ', null, 0),
    ('DOCUMENTS_0401060', 'НОМЕР', 'number', 1),
    ('DOCUMENTS_0401060', 'ДАТА', 'date', 2),
    ('DOCUMENTS_0401060', 'СУММА', 'summa', 3),
    ('DOCUMENTS_0401060', 'ПОЛУЧАТЕЛЬ', 'corr', 4),
    ('DOCUMENTS_0401060', 'НАЗНАЧЕНИЕ', 'note', 5);

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (16001, 'DOCUMENTS_0401060', 'BUTTON_EDE_LOAD', 'DOCUMENTS_0401060', 16, 'Загрузить из файла', 'SmartBudget.EDELoadDocument', null, 2),
    (16002, 'DOCUMENTS_0401060', 'BUTTON_EOD_FILE', 'DOCUMENTS_0401060', 17, 'Файл обмена ЭоД', 'SmartBudget.GetEodFileTxt', null, 1),
    (16003, 'MAIN_MENU', 'MENU_POP_EXCHANGE', 'MAIN_MENU', 3, 'Обмен', null, null, 0),
    (16004, 'MAIN_MENU', 'MENU_BAR_EXPORT_28N', 'MENU_POP_EXCHANGE', 1, 'Выгрузка 28н', 'SmartBudget.Export28n', null, 0);

insert into settings (object, property, users, value) values
    ('PROTOCOLS_EOD_0401060', 'NASTR_CHAR_TRANSLATE', 0, '№=N;ё=е'),
    ('PROTOCOLS_EOD_0401002', 'NASTR_EOD_NAZNPLAT_TEMPLATE', 0, '1');

insert into s_objects (link, code, name) values
    (16000, 'DICTIONARY_KBK_ALL', 'Коды бюджетной классификации доходов');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (16001, null, 16000, '18210102010011000110', null, null, 'Налог на доходы физических лиц'),
    (16002, null, 16000, '18210601020041000110', null, null, 'Налог на имущество физических лиц'),
    (16003, null, 16000, '18210606032041000110', null, null, 'Земельный налог с организаций');

insert into refer_items (list, link, code, name) values
    ('BACCOUNT', 16011, '40101810100000010001', 'Счет доходов бюджета'),
    ('BACCOUNT', 16012, '40204810800000000001', 'Счет бюджета городского округа'),
    ('ATE', 16021, '45286560000', 'Район Таганский'),
    ('ATE', 16022, '45293554000', 'Район Хамовники'),
    ('IMNS', 16031, '7709', 'ИФНС России № 9'),
    ('IMNS', 16032, '7704', 'ИФНС России № 4');

insert into fo2fns (date, baccount, ifns, ate, income, summa) values
    ('2026-11-10', 16011, 16031, 16021, 16001, 1200),
    ('2026-11-20', 16012, 16031, 16022, 16002, 800.5),
    ('2026-12-05', 16011, 16032, 16021, 16003, 350);

-- issue 19: document settings (C10): the button "Настройки" (SmartBudget.Settings, which FormDocList turns into
-- ShowDocumentSettings) and "Итоги" (CountTotal over the list's grid) on the lists; the dictionaries the settings
-- choose from (operations, budget codes, the automaton's functions); budget obligations get settings of their own:
-- a reference property (budget codes, per user) and an operation automaton with one operation
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (19001, 'DOCUMENTS_0401060', 'BUTTON_SETTINGS', 'DOCUMENTS_0401060', 19, 'Настройки', 'SmartBudget.Settings', null, 2),
    (19002, 'DOCUMENTS_0401060', 'BUTTON_COUNT_TOTAL', 'DOCUMENTS_0401060', 19, 'Итоги', 'SmartBudget.CountTotal', null, 1),
    (19003, 'DOCUMENTS_7700022', 'BUTTON_SETTINGS', 'DOCUMENTS_7700022', 19, 'Настройки', 'SmartBudget.Settings', null, 2),
    (19004, 'DOCUMENTS_7700022', 'BUTTON_COUNT_TOTAL', 'DOCUMENTS_7700022', 19, 'Итоги', 'SmartBudget.CountTotal', null, 1);

insert into s_objects (link, code, name) values
    (19001, 'DICTIONARY_OPERATIONS', 'Операции'),
    (19002, 'DICTIONARY_KBK', 'Коды бюджетной классификации'),
    (19003, 'AUTO_OPERATOR_AND', 'И'),
    (19004, 'AUTO_OPERATOR_OR', 'ИЛИ'),
    (19005, 'AUTO_OPERATOR_NOT', 'НЕ');

insert into obj_classes (class, object) values
    ('AUTO_OPERATOR_CLASS', 19003),
    ('AUTO_OPERATOR_CLASS', 19004),
    ('AUTO_OPERATOR_CLASS', 19005);

insert into doc_settings (object, property, name, type, users, reset_all, extra, orders) values
    ('DOCUMENTS_7700022', 'KBK_FILTER', 'Коды бюджетной классификации', 'REFER', 1, 1, 'DICTIONARY_KBK', 1),
    ('DOCUMENTS_7700022', 'AUTOMAT', 'Автомат операций', 'OPERATION', 0, 0, '', 2);

insert into refer_lists (code, name, fmt_none, fmt_one, fmt_many, fmt_all) values
    ('DICTIONARY_KBK', 'Коды бюджетной классификации', 'Не выбрано', '{CODE}', 'Выбрано: ', 'Все');

insert into refer_items (list, link, code, name) values
    ('DICTIONARY_KBK', 19001, '01.02.0001', 'Оплата труда'),
    ('DICTIONARY_KBK', 19002, '01.03.0002', 'Услуги связи'),
    ('DICTIONARY_KBK', 19003, '01.04.0003', 'Аренда');

insert into settings (object, property, users, value) values
    ('DOCUMENTS_7700022', 'KBK_FILTER', 0, 'Не выбрано'),
    ('DOCUMENTS_7700022', 'AUTOMAT', 0, '1 - 101 Оплата поставщику');

insert into automats (link, object, property, list, caption, allow_sql) values
    (19001, 'DOCUMENTS_7700022', 'AUTOMAT', 'DICTIONARY_OPERATIONS', 'Автомат операций бюджетного обязательства', 0);

insert into auto_fields (automat, orders, name, code, type, vals) values
    (19001, 1, 'Сумма', 'SUMMA', 'Числовое значение', ''),
    (19001, 2, 'Очередность', 'QUEUE', 'Список значений', 'первая,вторая,пятая'),
    (19001, 3, 'Корреспондент', 'CORR', 'Справочник', 'DICTIONARY_CORR');

insert into auto_items (link, automat, parent, kind, num, code, field, func, value) values
    (19001, 19001, null, 'OPERATION', 1, '101', null, null, null);

-- issue 14: marks and modes (C5): payment orders of their own (141: analytic signs, 143: break reason, 144: service
-- modes), the class of payment orders, their analytic signs, the attributes a document's state (service modes) and
-- break reason are kept in, and the list's tools
insert into s_objects (link, code, name) values
    (14001, 'ATTR_STATE', 'Состояние документа'),
    (14002, 'ATTR_BREAK_REASON', 'Причина браковки');

insert into obj_classes (class, object) values ('DOCUMENT_PP_CLASS', 2);

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (14001, null, 2, '141', '2026-12-10 00:00:00.000', 25000, 'Оплата аренды склада за декабрь'),
    (14002, null, 2, '142', '2026-12-11 00:00:00.000', 860, 'Оплата услуг связи за ноябрь'),
    (14003, null, 2, '143', '2026-12-12 00:00:00.000', 4300, 'Оплата канцелярских товаров'),
    (14004, null, 2, '144', '2026-12-14 00:00:00.000', 12500, 'Перечисление налога на имущество');

insert into rem1_app (link_up, object, value) values
    (14001, 60, 'ООО "Склад-Сервис"'),
    (14002, 60, 'ПАО "Связь"'),
    (14003, 60, 'ООО "Канцторг"'),
    (14004, 60, 'УФК по области');

insert into analitic_signs (link, object, name, mask) values
    (14001, 'DOCUMENTS_0401060', 'Аренда', '%аренд%'),
    (14002, 'DOCUMENTS_0401060', 'Связь', '%связ%'),
    (14003, 'DOCUMENTS_0401060', 'На контроле', null);

-- ServiceModule: the confirmation is the call's argument, the service mode its tool code
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (14001, 'DOCUMENTS_0401060', 'BUTTON_ANALITIC', 'DOCUMENTS_0401060', 20, 'Аналитические признаки', null, null, 0),
    (14002, 'DOCUMENTS_0401060', 'BUTTON_ANALITIC_SET', 'BUTTON_ANALITIC', 1, 'Расставить признаки', 'SmartBudget.SetAnaliticSigns', null, 2),
    (14003, 'DOCUMENTS_0401060', 'BUTTON_ANALITIC_RUN', 'BUTTON_ANALITIC', 2, 'Проставить автоматически', 'SmartBudget.RunAnaliticSigns', null, 2),
    (14004, 'DOCUMENTS_0401060', 'BUTTON_ANALITIC_UNDO', 'BUTTON_ANALITIC', 3, 'Отменить последнее проставление', 'SmartBudget.UndoAnaliticSigns', null, 2),
    (14005, 'DOCUMENTS_0401060', 'BUTTON_ANALITIC_RESET', 'BUTTON_ANALITIC', 4, 'Сбросить признаки', 'SmartBudget.ResetAnaliticSigns', null, 2),
    (14006, 'DOCUMENTS_0401060', 'BUTTON_BREAK', 'DOCUMENTS_0401060', 21, 'Забраковать', 'SmartBudget.SetBreakReason', null, 2),
    (14007, 'DOCUMENTS_0401060', 'BUTTON_BREAK_VIEW', 'DOCUMENTS_0401060', 22, 'Причины браковки', 'SmartBudget.ViewBreakReason', null, 1),
    (14008, 'DOCUMENTS_0401060', 'BUTTON_SERVICE', 'DOCUMENTS_0401060', 23, 'Сервис', null, null, 0),
    (14009, 'DOCUMENTS_0401060', 'BUTTON_AUTHORIZE', 'BUTTON_SERVICE', 1, 'Авторизовать', 'SmartBudget.ServiceModule(''Авторизовать отмеченные документы?'')', 'AUTHORIZE', 2),
    (14010, 'DOCUMENTS_0401060', 'BUTTON_DEAUTHORIZE', 'BUTTON_SERVICE', 2, 'Снять авторизацию', 'SmartBudget.ServiceModule(''Снять авторизацию с отмеченных документов?'')', 'DEAUTHORIZE', 2);

-- issue 18: account state (C9). The state of a personal account (DOCUMENTS_ACCSTATE: its account, date and button
-- "Рассчитать", one table ls as the header 0 and the rows 1) and the execution of budget obligations (DOCUMENTS_EXEC_BO,
-- its setting: object_var DOCUMENTS_EXEC_BO); the dictionary of personal accounts; two payment orders of account
-- 03201001 (ATTR_ACCOUNT) that execute the obligations БО-1 and БО-2; the movements of the accounts by budget codes
-- (the year 2025 gives the opening balances); the toolbars of the lists and of the state windows; the RBS account of a
-- personal account (getRBSaccount), the recipient of БО-1 (SELECT_DOC_7700281_CHANGES) and the settings DVC and NCPB read
insert into s_objects (link, code, name) values
    (18000, 'ATTR_ACCOUNT', 'Лицевой счет документа'),
    (18001, 'DOCUMENTS_ACCSTATE', 'Состояние лицевого счета'),
    (18002, 'DOCUMENTS_EXEC_BO', 'Исполнение бюджетных обязательств'),
    (18003, 'DICTIONARY_PERSONAL_ACCOUNT', 'Лицевые счета'),
    (18004, 'REFERENCE_INN_POST', 'ИНН поставщика'),
    (18005, 'REFERENCE_ACCOUNT_POST', 'Счет поставщика'),
    (18006, 'REFERENCE_NAME_POST', 'Наименование поставщика');

insert into object_var (link, object, name, code, orders, users, link_self, link_state) values
    (18001, 18001, 'Исполнение бюджетных обязательств', 'DOCUMENTS_EXEC_BO', 1, null, null, null);

insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_ACCSTATE', 'ls', 0),
    ('DOCUMENTS_ACCSTATE', 'ls', 1),
    ('DOCUMENTS_EXEC_BO', 'ls', 0),
    ('DOCUMENTS_EXEC_BO', 'ls', 1);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_ACCSTATE', 'edit', 1, 'CACCOUNT', 'caccount', 'Лицевой счет', 'ls', 'DICT_CLASS', '<Attr><Ctrl><prop name="dictionary">DICTIONARY_PERSONAL_ACCOUNT</prop><prop name="dictfields">number,link</prop><prop name="columnsfields">1.caccount,1.account</prop></Ctrl></Attr>'),
    ('DOCUMENTS_ACCSTATE', 'edit', 2, 'DATE', 'date', 'Дата', 'ls', 'DATE_CLASS', null),
    ('DOCUMENTS_ACCSTATE', 'edit', 3, 'BUTTON_EVALUATE', '', 'Рассчитать', 'ls', 'BUTTON_CLASS', null),
    ('DOCUMENTS_EXEC_BO', 'edit', 1, 'DATE', 'date', 'Дата', 'ls', 'DATE_CLASS', null),
    ('DOCUMENTS_EXEC_BO', 'edit', 2, 'BUTTON_EVALUATE', '', 'Рассчитать', 'ls', 'BUTTON_CLASS', null),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'view', 1, 'NUMBER', 'number', 'Номер счета', null, null, null),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'view', 2, 'NOTE', 'note', 'Наименование', null, null, null);

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (18001, null, 2, '18-1', '2026-12-08 00:00:00.000', 25000, 'Оплата оборудования по БО-1'),
    (18002, null, 2, '18-2', '2026-12-12 00:00:00.000', 7000, 'Оплата услуг связи по БО-2');

insert into rem1_app (link_up, object, value) values
    (18001, 60, 'ООО "Ромашка"'),
    (18001, 18000, '20001'),
    (18002, 60, 'ПАО "Связь"'),
    (18002, 18000, '20001'),
    (201, 18004, '7701234567'),
    (201, 18005, '40702810100000000001'),
    (201, 18006, 'ООО "Ромашка"');

insert into acc_moves (link, account, date, dep, div, tgt, exp, item, add_bk, lcl, income, outgo, doc, bo, note) values
    (18001, 20001, '2025-12-25', 1, 2, 1, 244, 310, null, null, 100000, 0, null, null, 'Остаток ассигнований 2025 года'),
    (18002, 20001, '2025-12-25', 1, 3, 2, 244, 221, null, null, 20000, 0, null, null, 'Остаток ассигнований 2025 года'),
    (18003, 20001, '2026-03-02', 1, 2, 1, 244, 310, null, null, 50000, 0, null, null, 'Поступление ассигнований'),
    (18004, 20001, '2026-12-08', 1, 2, 1, 244, 310, null, null, 0, 25000, 18001, 201, 'Оплата оборудования по БО-1'),
    (18005, 20001, '2026-12-12', 1, 3, 2, 244, 221, null, null, 0, 7000, 18002, 202, 'Оплата услуг связи по БО-2'),
    (18006, 20002, '2026-02-02', 1, 2, 1, 244, 310, null, null, 15000, 0, null, null, 'Средства во временном распоряжении');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access, in_form) values
    (18001, 'DOCUMENTS_0401060', 'BUTTON_ACC_STATE', 'DOCUMENTS_0401060', 24, 'Состояние ЛС', 'SmartBudget.AccStateShow', null, 1, 0),
    (18002, 'DOCUMENTS_7700022', 'BUTTON_EXEC_BO', 'DOCUMENTS_7700022', 20, 'Исполнение БО', 'SmartBudget.BOExecShow', null, 1, 0),
    (18003, 'DOCUMENTS_ACCSTATE', 'DOCUMENT_ACCSTATE', null, 0, 'Состояние лицевого счета', null, null, 0, 1),
    (18004, 'DOCUMENTS_ACCSTATE', 'BUTTON_STATE_EXCEL', 'DOCUMENT_ACCSTATE', 1, 'Отмеченные в Excel', 'SmartBudget.ExportAccStateExcel', null, 1, 1),
    (18005, 'DOCUMENTS_EXEC_BO', 'DOCUMENT_EXEC_BO', null, 0, 'Исполнение бюджетных обязательств', null, null, 0, 1),
    (18006, 'DOCUMENTS_EXEC_BO', 'BUTTON_EXEC_BO_PRINT', 'DOCUMENT_EXEC_BO', 1, 'Печать отмеченных', 'SmartBudget.PrintList', null, 1, 1);

insert into refer_items (list, link, code, name) values
    ('RBS_ACCOUNT', 20001, '03101001', 'Лицевой счет главного распорядителя');

insert into settings (object, property, users, value) values
    ('COLUMN_EXP_ORDER_DATE_MAX', 'AUTO_FILL', 0, '1'),
    ('COLUMN_EXP_ORDER_DATE_MAX', 'DAYS_QUANTITY', 0, '10'),
    ('NASTR_CHECK_POST_BO', 'CASE_VALUE', 0, '0#Нет');
