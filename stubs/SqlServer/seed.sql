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

-- document settings (DocSettingsService): payment orders have a reference property (correspondents) and an
-- operation property (the automaton choosing the accounting operation), both per user and resettable for all
insert into doc_settings (object, property, name, type, users, reset_all, extra, orders) values
    ('DOCUMENTS_0401060', 'CORR_FILTER', 'Корреспонденты в списке', 'REFER', 1, 1, 'DICTIONARY_CORR', 1),
    ('DOCUMENTS_0401060', 'AUTOMAT', 'Автомат операций', 'OPERATION', 1, 1, '', 2);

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

-- document lists: payment orders (DOCUMENTS_0401060) and budget obligations (DOCUMENTS_7700022) with the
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

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_0401060', 'view', 1, 'NUMBER', 'number', 'Номер', 'pp', null, null),
    ('DOCUMENTS_0401060', 'view', 2, 'DATE', 'date', 'Дата', 'pp', null, null),
    ('DOCUMENTS_0401060', 'view', 3, 'SUMMA', 'summa', 'Сумма', 'pp', null, null),
    ('DOCUMENTS_0401060', 'view', 4, 'CORR', 'corr', 'Получатель', 'pp', null, null),
    ('DOCUMENTS_0401060', 'view', 5, 'NOTE', 'note', 'Назначение платежа', 'pp', null, null),
    ('DOCUMENTS_0401060', 'edit', 1, 'NUMBER', 'number', 'Номер', 'pp', 'TEXT_CLASS', '<Attr><Ctrl><prop name="required">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 2, 'DATE', 'date', 'Дата', 'pp', 'DATE_CLASS', '<Attr><Ctrl><prop name="required">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 3, 'SUMMA', 'summa', 'Сумма', 'pp', 'NUMBER_CLASS', '<Attr><Ctrl><prop name="required">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 4, 'CORR', 'corr', 'Получатель', 'pp', 'DICT_CLASS', '<Attr><Ctrl><prop name="dictionary">DICTIONARY_CORR</prop><prop name="dictfields">note,link</prop><prop name="columnsfields">1.corr,1.corr_link</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 5, 'NOTE', 'note', 'Назначение платежа', 'pp', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'view', 1, 'NUMBER', 'number', 'Номер БО', 'bo', null, null),
    ('DOCUMENTS_7700022', 'view', 2, 'DATE', 'date', 'Дата', 'bo', null, null),
    ('DOCUMENTS_7700022', 'view', 3, 'KBK', 'kbk', 'КБК', 'bo', null, null),
    ('DOCUMENTS_7700022', 'view', 4, 'SUMMA', 'summa', 'Сумма обязательства', 'bo', null, null),
    ('DOCUMENTS_7700022', 'view', 5, 'NOTE', 'note', 'Основание', 'bo', null, null),
    ('DOCUMENTS_7700022', 'edit', 1, 'NUMBER', 'number', 'Номер БО', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 2, 'DATE', 'date', 'Дата', 'bo', 'DATE_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 3, 'KBK', 'kbk', 'КБК', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 4, 'SUMMA', 'summa', 'Сумма обязательства', 'bo', 'NUMBER_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 5, 'NOTE', 'note', 'Основание', 'bo', 'TEXT_CLASS', null);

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

-- the server's remaining web methods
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

-- attached (primary) documents, scanner input, administration, personal accounts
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

-- printing (PrintReestr). Payment orders print through a report (PRINT_OBJECT_METHOD m_print_sq: gate 17001,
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

-- the document form (job C3): payment orders get a table of rows (alias pp_rows: КБК, сумма, назначение),
-- the recipient chosen from the dictionary of correspondents, required fields, the tools of their form (in_form = 1)
-- and a list button "Создать"; the list columns of the dictionaries of correspondents and KBK codes (their entries:
-- refer_items); two payment orders of this issue's tests
insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_0401060', 'pp_rows', 2);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_0401060', 'edit', 26, 'GRID_ROWS', '', 'Расшифровка', 'pp_rows', 'GRID_CLASS', '<Attr><Ctrl><prop name="height">140</prop><prop name="extendtoright">true</prop><prop name="extendtobottom">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 27, 'KBK', 'kbk', 'КБК', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 28, 'SUMMA', 'summa', 'Сумма', 'pp_rows', 'NUMBER_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 29, 'NOTE', 'note', 'Назначение', 'pp_rows', 'TEXT_CLASS', null),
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

-- electronic signatures (online): signing in use (NASTR_USE_EDS), crypto settings (GCrSts: no certificate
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

-- electronic exchange. The format of payment orders' exchange files (a document: ДОКУМЕНТ=..., then НОМЕР=,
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

-- document settings (C10): the button "Настройки" (SmartBudget.Settings, which FormDocList turns into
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

-- marks and modes (C5): payment orders of their own (141: analytic signs, 143: break reason, 144: service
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

-- the operation tree (C5): the dictionary of operations with their postings (DICTIONARY_OPER_PROV: its list
-- columns, its entries in oper_prov), the operations of payment orders' rows (grid columns), two payment orders of
-- this job (14-1: a row with the operation 103 and one without; 14-2: two rows for changing), the form's tools
insert into s_objects (link, code, name) values
    (14100, 'DICTIONARY_OPER_PROV', 'Операции с проводками');

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DICTIONARY_OPER_PROV', 'view', 1, 'OPER', 'oper', 'Операция', null, null, null),
    ('DICTIONARY_OPER_PROV', 'view', 2, 'OPER_SNAME', 'oper_sname', 'Наименование', null, null, null),
    ('DICTIONARY_OPER_PROV', 'view', 3, 'OPER_SN', 'oper_sn', '№ проводки', null, null, null),
    ('DICTIONARY_OPER_PROV', 'view', 4, 'CDEBIT', 'cdebit', 'Дебет', null, null, null),
    ('DICTIONARY_OPER_PROV', 'view', 5, 'CCREDIT', 'ccredit', 'Кредит', null, null, null),
    ('DOCUMENTS_0401060', 'edit', 34, 'OPER', 'oper', 'Операция', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 34, 'OPER_SNAME', 'oper_sname', 'Наименование операции', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 34, 'CDEBIT', 'cdebit', 'Дебет', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 34, 'CCREDIT', 'ccredit', 'Кредит', 'pp_rows', 'TEXT_CLASS', null);

insert into oper_prov (link, oper, oper_sname, cdebit, ccredit, oper_sn) values
    (14101, '101', 'Оплата поставщику', '1.302.34', '1.304.05', 1),
    (14102, '101', 'Оплата поставщику', '1.502.12', '1.502.15', 2),
    (14103, '102', 'Перечисление налога', '1.303.12', '1.304.05', 1),
    (14104, '103', 'Начисление задолженности поставщику', '1.105.34', '1.302.34', 1);

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (14100, null, 2, '14-1', '2026-12-14 00:00:00.000', 3000, 'Оплата материалов по счету 14-1'),
    (14110, null, 2, '14-2', '2026-12-15 00:00:00.000', 1700, 'Оплата по счету 14-2');

insert into rem1_app (link_up, object, value) values
    (14100, 60, 'ООО "Ромашка"'),
    (14110, 60, 'ИП Иванов');

insert into rem2 (link, link_up, orders, kbk, summa, note, oper, oper_sname, cdebit, ccredit, oper_sn) values
    (14101, 14100, 0, '01.02.0001', 2000, 'Материалы', '103', 'Начисление задолженности поставщику', '1.105.34', '1.302.34', 1),
    (14102, 14100, 1, '01.04.0003', 1000, 'Доставка', null, null, null, null, null),
    (14111, 14110, 0, '01.02.0001', 1200, 'Поставка', null, null, null, null, null),
    (14112, 14110, 1, '01.03.0002', 500, 'Связь', null, null, null, null, null);

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access, in_form) values
    (14100, 'DOCUMENTS_0401060', 'BUTTON_OPER', 'DOCUMENT_0401060', 14, 'Операция', null, null, 0, 1),
    (14101, 'DOCUMENTS_0401060', 'BUTTON_OPER_TREE', 'BUTTON_OPER', 1, 'Дерево операции', 'SmartBudget.ViewOperationTree', null, 1, 1),
    (14102, 'DOCUMENTS_0401060', 'BUTTON_OPER_CHANGE', 'BUTTON_OPER', 2, 'Изменить операцию', 'SmartBudget.OperationTreeChange', null, 2, 1),
    (14103, 'DOCUMENTS_0401060', 'BUTTON_OPER_CHANGE_ALL', 'BUTTON_OPER', 3, 'Изменить операцию во всех строках', 'SmartBudget.OperationTreeChangeAll', null, 2, 1),
    (14104, 'DOCUMENTS_0401060', 'BUTTON_OPER_RESET', 'BUTTON_OPER', 4, 'Сбросить операцию', 'SmartBudget.OperationTreeReset', null, 2, 1),
    (14105, 'DOCUMENTS_0401060', 'BUTTON_OPER_RESET_ALL', 'BUTTON_OPER', 5, 'Сбросить операцию во всех строках', 'SmartBudget.OperationTreeResetAll', null, 2, 1);

-- the extra forms of the payment order's plug-ins (job C12): bases (ViewBasis through the schema BASISES,
-- DocExttraAttrEdit: a row's КБК and purpose into the header), the budget mode (schema BUDGET_MODE: the BK account
-- and the correspondent from their dictionaries, their ids kept in the document's attributes baccount and bcorr),
-- additional entries, the budget classification (ShowBK: tabs 1 and 2, no new rows; the schema of its tabs, RBS
-- accounts); a payment order of this issue's tests
insert into s_objects (link, code, name) values
    (21001, 'ATTR_BACCOUNT', 'Счет бюджетной классификации'),
    (21002, 'ATTR_BCORR', 'Корреспондент бюджетной классификации'),
    (21003, 'BASISES', 'Основания'),
    (21004, 'BUDGET_MODE', 'Режим бюджета'),
    (21005, 'DICTIONARY_BK_ACCOUNT', 'Счета бюджетной классификации');

insert into obj_aliases (object, calias, orders) values
    ('BUDGET_MODE', 'bm', 1);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes, field_key) values
    ('BASISES', 'edit', 1, 'KBK', 'kbk', 'КБК', null, 'TEXT_CLASS', null, null),
    ('BASISES', 'edit', 2, 'SUMMA', 'summa', 'Сумма', null, 'NUMBER_CLASS', null, null),
    ('BASISES', 'edit', 3, 'NOTE', 'note', 'Назначение', null, 'TEXT_CLASS', null, null),
    ('BUDGET_MODE', 'edit', 1, 'COLUMN_DOC_BUDG_ACCOUNT', 'kbk', 'Счет БК', 'bm', 'DICT_CLASS', '<Attr><Ctrl><prop name="dictionary">DICTIONARY_BK_ACCOUNT</prop><prop name="dictfields">number,link</prop><prop name="columnsfields">1.kbk,1.baccount</prop></Ctrl></Attr>', 'baccount'),
    ('BUDGET_MODE', 'edit', 2, 'COLUMN_DOC_BUDG_CCORR', 'corr', 'Корреспондент', 'bm', 'DICT_CLASS', '<Attr><Ctrl><prop name="dictionary">DICTIONARY_CORR</prop><prop name="dictfields">note,link</prop><prop name="columnsfields">1.corr,1.bcorr</prop></Ctrl></Attr>', 'bcorr'),
    ('DICTIONARY_BK_ACCOUNT', 'view', 1, 'NUMBER', 'number', 'КБК', null, null, null, null),
    ('DICTIONARY_BK_ACCOUNT', 'view', 2, 'NOTE', 'note', 'Наименование', null, null, null, null);

insert into refer_items (list, link, code, name) values
    ('DICTIONARY_BK_ACCOUNT', 21001, '01.02.0001', 'Оплата труда'),
    ('DICTIONARY_BK_ACCOUNT', 21002, '01.03.0002', 'Услуги связи'),
    ('DICTIONARY_BK_ACCOUNT', 21003, '01.04.0003', 'Аренда');

insert into bk_fields (tab, tab_name, field, title, orders) values
    (1, 'КБК', 'kbk', 'КБК', 1),
    (2, 'Суммы', 'kbk', 'КБК', 1),
    (2, 'Суммы', 'summa', 'Сумма', 2),
    (3, 'Назначение', 'kbk', 'КБК', 1),
    (3, 'Назначение', 'note', 'Назначение', 2);

insert into rbs_accounts (account, corr, code, name) values
    (21001, 2, '03201021001', 'Лицевой счет РБС по оплате труда'),
    (21002, 3, '03201021002', 'Лицевой счет РБС по услугам связи');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (21010, null, 2, '21-1', '2026-12-14 00:00:00.000', 2300, 'Оплата по счету 21-1');

insert into rem1_app (link_up, object, value) values
    (21010, 60, 'ИП Иванов'),
    (21010, 21001, '21001'),
    (21010, 21002, '2');

insert into rem2 (link, link_up, orders, kbk, summa, note) values
    (21011, 21010, 0, '01.02.0001', 1500, 'Оплата труда за ноябрь'),
    (21012, 21010, 1, '01.03.0002', 800, 'Услуги связи за ноябрь');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access, in_form) values
    (21001, 'DOCUMENTS_0401060', 'BUTTON_BASIS', 'DOCUMENT_0401060', 21, 'Основания', 'SmartBudget.ViewBasis(''2'')', null, 2, 1),
    (21002, 'DOCUMENTS_0401060', 'BUTTON_BASIS_ATTR', 'DOCUMENT_0401060', 22, 'Реквизиты', 'SmartBudget.DocExttraAttrEdit(''BASISES'',''2'',''1'',''note'',''kbk'')', null, 2, 1),
    (21003, 'DOCUMENTS_0401060', 'BUTTON_BUDGET_MODE', 'DOCUMENT_0401060', 23, 'Режим бюджета', 'SmartBudget.ViewBudgetMode(''BUDGET_MODE'',''21002'',''3'')', null, 2, 1),
    (21004, 'DOCUMENTS_0401060', 'BUTTON_ADD_ENTRIES', 'DOCUMENT_0401060', 24, 'Дополнительные записи', 'SmartBudget.AdditionalEntries', null, 2, 1),
    (21005, 'DOCUMENTS_0401060', 'BUTTON_BK', 'DOCUMENT_0401060', 25, 'Бюджетная классификация', 'SmartBudget.ShowBK(''3'',''0'')', null, 2, 1);

-- AddMultiPrimary: files added to a document's attached list (a local attached document per file), the form
-- of an attached document (its file, date, note) and its save, which sends the file to the storage (AdPD/APDBP);
-- a payment order for this job's tests and tries
insert into rem1 (link, link_up, object, number, date, summa, note) values
    (20100, null, 2, '20-2', '2026-12-14 00:00:00.000', 1250, 'Оплата по акту 20-2');

insert into rem1_app (link_up, object, value) values
    (20100, 60, 'ООО "Вектор"');

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name) values
    ('DOCUMENTS_PRIMARY', 'edit', 1, 'FILENAME', 'filename', 'Файл', 'pd', 'TEXT_CLASS'),
    ('DOCUMENTS_PRIMARY', 'edit', 2, 'DATE', 'date', 'Дата', 'pd', 'DATE_CLASS'),
    ('DOCUMENTS_PRIMARY', 'edit', 3, 'NOTE', 'note', 'Примечание', 'pd', 'TEXT_CLASS');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access, in_form) values
    (20100, 'DOCUMENTS_PRIMARY', 'BUTTON_ADD_PRIMARY', 'DOCUMENTS_PRIMARY', 6, 'Добавить файлы', 'SmartBudget.AddMultiPrimary', null, 2, 0),
    (20101, 'DOCUMENTS_PRIMARY', 'DOCUMENT_PRIMARY', null, 0, 'Первичный документ', null, null, 0, 1),
    (20102, 'DOCUMENTS_PRIMARY', 'BUTTON_SAVE', 'DOCUMENT_PRIMARY', 1, 'Сохранить', 'SmartBudget.AddDocSave', null, 2, 1);

-- the document form's plug-ins (C3). The payment order's form gets the fields they fill (the recipient's link
-- from the dictionary of correspondents, his print attributes, the budget obligation it is filled from, the "other
-- accounts" fields, a personal account from a list, the bases as a tree; its rows: account, correspondent's account and
-- the loaded sums), kept as attributes; its grid and its rows' fields come after them (orders from 26). Its toolbar gets
-- three popups: Реквизиты, Расшифровка, Основания. Two payment orders of this issue's tests.
insert into s_objects (link, code, name) values
    (12001, 'ATTR_CORR_LINK', 'Линк получателя'),
    (12002, 'ATTR_BOSS', 'Руководитель получателя'),
    (12003, 'ATTR_BUH_FIO', 'Главный бухгалтер получателя'),
    (12004, 'ATTR_LINK_BO', 'Линк бюджетного обязательства'),
    (12005, 'ATTR_BO_NUMBER', 'Номер бюджетного обязательства'),
    (12006, 'ATTR_PURPOSE', 'Прочие счета'),
    (12007, 'ATTR_DICT', 'Счет не из справочника'),
    (12008, 'ATTR_CCORR', 'Счет получателя'),
    (12009, 'ATTR_CORR_N', 'Наименование счета получателя'),
    (12010, 'ATTR_ACCOUNT_PAGE_CASH', 'Лицевой счет кассы'),
    (12011, 'ATTR_BASIS', 'Основания платежа');

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_0401060', 'edit', 6, 'BO_NUMBER', 'bo_number', 'Обязательство (БО)', 'pp', 'DICT_CLASS', '<Attr><Ctrl><prop name="dictionary">DOCUMENTS_7700022</prop><prop name="dictfields">number,link</prop><prop name="columnsfields">1.bo_number,1.link_bo</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 7, 'PURPOSE', 'purpose', 'Прочие счета', 'pp', 'CHECK_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 8, 'DICT', 'dict', 'Счет не из справочника', 'pp', 'CHECK_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 9, 'CCORR', 'ccorr', 'Счет получателя', 'pp', 'TEXT_CLASS', '<Attr><Ctrl><prop name="readonly">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 10, 'CORR_N', 'corr_n', 'Наименование счета', 'pp', 'TEXT_CLASS', '<Attr><Ctrl><prop name="readonly">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 11, 'DICT_ACCOUNT_PAGE_CASH', 'account_page_cash', 'Лицевой счет кассы', 'pp', 'COMBO_CLASS', '<Attr><Ctrl><prop name="dictionary">DICTIONARY_ACCOUNT</prop><prop name="dictfields">note</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 12, 'BOSS', 'boss', 'Руководитель', 'pp', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 13, 'BUH_FIO', 'buh_fio', 'Главный бухгалтер', 'pp', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 14, 'BASIS', 'basis', 'Основания', 'pp', 'TREE_CLASS', '<Attr><Ctrl><prop name="height">70</prop></Ctrl></Attr>'),
    ('DOCUMENTS_0401060', 'edit', 30, 'ACCOUNT2', 'account2', 'Счет', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 31, 'CORR2', 'corr2', 'Корр. счет', 'pp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_0401060', 'edit', 32, 'REST', 'rest', 'Остаток БР/ЛБО', 'pp_rows', 'NUMBER_CLASS', null);

-- the personal accounts of the cash page (the list of the field Лицевой счет кассы)
insert into refer_items (list, link, code, name) values
    ('DICTIONARY_ACCOUNT', 12001, '03201001', 'Лицевой счет учреждения'),
    ('DICTIONARY_ACCOUNT', 12002, '04201002', 'Лицевой счет кассы учреждения');

-- RaspExtendEdit and InitRaspExtendEdit act (a single order per account)
insert into settings (object, property, users, value) values
    ('NASTR_SINGLE_ORDER', 'CASE_VALUE', 0, '1');

-- 12-1: its recipient ООО "Ромашка" (correspondent 1), bases, three rows of two accounts; 12-2: empty rows
insert into rem1 (link, link_up, object, number, date, summa, note) values
    (12010, null, 2, '12-1', '2026-12-10 00:00:00.000', 1700, 'Оплата по договору 12-1'),
    (12020, null, 2, '12-2', '2026-03-01 00:00:00.000', 300, 'Оплата по договору 12-2');

insert into rem1_app (link_up, object, value) values
    (12010, 60, 'ООО "Ромашка"'),
    (12010, 12001, '1'),
    (12010, 12011, 'Договор 12' || char(10) || '  Счет 45' || char(10) || '  Акт 7' || char(10) || 'Письмо 3'),
    (12020, 60, 'ИП Иванов'),
    (12020, 12001, '2');

insert into rem2 (link, link_up, orders, kbk, summa, note, account2, corr2) values
    (12011, 12010, 0, '01.02.0001', null, 'Аванс', '40101', '30201'),
    (12012, 12010, 1, '01.02.0001', 1500, 'Оплата', '40101', '30201'),
    (12013, 12010, 2, '01.03.0002', 200, 'Связь', '40102', '30202');

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access, in_form) values
    (12001, 'DOCUMENTS_0401060', 'BUTTON_ATTRS', 'DOCUMENT_0401060', 12, 'Заполнение реквизитов', null, null, 0, 1),
    (12002, 'DOCUMENTS_0401060', 'BUTTON_ADD_ATTR', 'BUTTON_ATTRS', 1, 'Подписи получателя', 'SmartBudget.SetAddAttr(''1.corr_link'',''1.boss,1.buh_fio'')', null, 2, 1),
    (12003, 'DOCUMENTS_0401060', 'BUTTON_FILL_BO', 'BUTTON_ATTRS', 2, 'Заполнить из БО', 'SmartBudget.bStringfDS(''FILL_FROM_BO'',''LINK_BO'',''1.link_bo'')', null, 2, 1),
    (12004, 'DOCUMENTS_0401060', 'BUTTON_ACC_OTHERS', 'BUTTON_ATTRS', 3, 'Прочие счета', 'SmartBudget.InitAccOthers', null, 2, 1),
    (12005, 'DOCUMENTS_0401060', 'BUTTON_LOCK_CORR', 'BUTTON_ATTRS', 4, 'Блокировка получателя', 'SmartBudget.DisableControlsByValues(''1.purpose'',''1'','''',''1.corr'')', null, 2, 1),
    (12010, 'DOCUMENTS_0401060', 'BUTTON_ROWS', 'DOCUMENT_0401060', 13, 'Расшифровка', null, null, 0, 1),
    (12011, 'DOCUMENTS_0401060', 'BUTTON_LOAD_BR', 'BUTTON_ROWS', 1, 'Подгрузить БР', 'SmartBudget.LoadSum(''1'',''1'')', null, 2, 1),
    (12012, 'DOCUMENTS_0401060', 'BUTTON_LOAD_LBO', 'BUTTON_ROWS', 2, 'Подгрузить ЛБО', 'SmartBudget.LoadSum(''2'',''1'')', null, 2, 1),
    (12013, 'DOCUMENTS_0401060', 'BUTTON_MOVE_REST', 'BUTTON_ROWS', 3, 'Остатки в суммы', 'SmartBudget.MoveCandidates(''2.rest'',''2.summa'')', null, 2, 1),
    (12014, 'DOCUMENTS_0401060', 'BUTTON_ROWS_FOLD', 'BUTTON_ROWS', 4, 'Свернуть по счетам', 'SmartBudget.InitRaspExtendEdit', null, 2, 1),
    (12015, 'DOCUMENTS_0401060', 'BUTTON_ROWS_UNFOLD', 'BUTTON_ROWS', 5, 'Развернуть по счетам', 'SmartBudget.RaspExtendEdit', null, 2, 1),
    (12020, 'DOCUMENTS_0401060', 'BUTTON_BASIS_TREE', 'DOCUMENT_0401060', 14, 'Дерево оснований', null, null, 0, 1),
    (12021, 'DOCUMENTS_0401060', 'BUTTON_BASIS_CUT', 'BUTTON_BASIS_TREE', 1, 'Вырезать', 'SmartBudget.EditControl(''cut'')', null, 2, 1),
    (12022, 'DOCUMENTS_0401060', 'BUTTON_BASIS_COPY', 'BUTTON_BASIS_TREE', 2, 'Копировать', 'SmartBudget.EditControl(''copy'')', null, 2, 1),
    (12023, 'DOCUMENTS_0401060', 'BUTTON_BASIS_PASTE', 'BUTTON_BASIS_TREE', 3, 'Вставить', 'SmartBudget.EditControl(''paste'')', null, 2, 1),
    (12024, 'DOCUMENTS_0401060', 'BUTTON_BASIS_DELETE', 'BUTTON_BASIS_TREE', 4, 'Удалить', 'SmartBudget.EditControl(''delete'')', null, 2, 1),
    (12025, 'DOCUMENTS_0401060', 'BUTTON_BASIS_NEW', 'BUTTON_BASIS_TREE', 5, 'Добавить', 'SmartBudget.EditControl(''new'')', null, 2, 1),
    (12026, 'DOCUMENTS_0401060', 'BUTTON_BASIS_EDIT', 'BUTTON_BASIS_TREE', 6, 'Изменить', 'SmartBudget.EditControl(''edit'')', null, 2, 1);

-- copy, move and delete documents (job C4): payment orders of their own (13-1, 13-2, 13-3, 13-4 with a row), a
-- budget obligation (БО-13), the drafts of payment orders (DOCUMENTS_T0401002: a list of their own in the navigator,
-- one draft on the server), the dictionary of the correspondents' accounts that copying a BO into a payment order's
-- draft reads, the image of payment orders (DOCUMENTS_X401002_SHOW: a grid of the checked ones), the attributes
-- LINK_BO (the BO a draft was made from) and DS (where a document's primary image went), and the lists' tools
insert into s_objects (link, code, name) values
    (13000, 'DOCUMENTS_T0401002', 'Черновики платёжных поручений'),
    (13001, 'DICTIONARY_ACCOUNT_CORR_OFK', 'Счета корреспондентов в ОФК'),
    (13002, 'DOCUMENTS_X401002_SHOW', 'Образ платёжных поручений'),
    (13004, 'ATTR_DS', 'Образ в ДС');

insert into navigator (link, link_up, orders, name, code, image) values
    (13000, 1, 3, 'Черновики платёжных поручений', 'DOCUMENTS_T0401002', 'document');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (13001, null, 2, '13-1', '2026-12-15 00:00:00.000', 1310, 'Оплата по счету 13-1'),
    (13002, null, 2, '13-2', '2026-12-15 00:00:00.000', 260, 'Оплата по счету 13-2'),
    (13003, null, 2, '13-3', '2026-12-15 00:00:00.000', 390, 'Оплата по счету 13-3'),
    (13004, null, 2, '13-4', '2026-12-15 00:00:00.000', 1300, 'Оплата по счету 13-4'),
    (13201, null, 3, 'БО-13', '2026-12-14 00:00:00.000', 13000, 'Договор поставки 13'),
    (13301, null, 13000, 'Ч-13', '2026-12-15 00:00:00.000', 130, 'Черновик оплаты 13');

insert into rem1_app (link_up, object, value) values
    (13001, 60, 'ООО "Ромашка"'),
    (13002, 60, 'ИП Иванов'),
    (13003, 60, 'ПАО "Связь"'),
    (13004, 60, 'ООО "Ромашка"'),
    (13201, 61, '01.04.0003'),
    (13301, 60, 'ООО "Ромашка"');

insert into rem2 (link, link_up, orders, kbk, summa, note) values
    (13041, 13004, 0, '01.02.0001', 1300, 'Поставка по счету 13-4');

insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_T0401002', 'tpp', 1),
    ('DOCUMENTS_T0401002', 'tpp_rows', 2),
    ('DOCUMENTS_X401002_SHOW', 'img', 3);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_7700022', 'view', 6, 'DS', 'ds', 'Образ в ДС', 'bo', null, null),
    ('DOCUMENTS_T0401002', 'view', 1, 'NUMBER', 'number', 'Номер', 'tpp', null, null),
    ('DOCUMENTS_T0401002', 'view', 2, 'DATE', 'date', 'Дата', 'tpp', null, null),
    ('DOCUMENTS_T0401002', 'view', 3, 'SUMMA', 'summa', 'Сумма', 'tpp', null, null),
    ('DOCUMENTS_T0401002', 'view', 4, 'CORR', 'corr', 'Получатель', 'tpp', null, null),
    ('DOCUMENTS_T0401002', 'view', 5, 'LINK_BO', 'link_bo', 'Линк БО', 'tpp', null, null),
    ('DOCUMENTS_T0401002', 'edit', 1, 'NUMBER', 'number', 'Номер', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 2, 'DATE', 'date', 'Дата', 'tpp', 'DATE_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 3, 'SUMMA', 'summa', 'Сумма', 'tpp', 'NUMBER_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 4, 'CORR', 'corr', 'Получатель', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 5, 'NOTE', 'note', 'Назначение платежа', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_X401002_SHOW', 'edit', 1, 'GRID_IMG', '', 'Платёжные поручения', 'img', 'GRID_CLASS', '<Attr><Ctrl><prop name="height">200</prop><prop name="extendtoright">true</prop><prop name="extendtobottom">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_X401002_SHOW', 'edit', 2, 'NUMBER', 'number', 'Номер', 'img', 'TEXT_CLASS', null),
    ('DOCUMENTS_X401002_SHOW', 'edit', 3, 'DATE', 'date', 'Дата', 'img', 'DATE_CLASS', null),
    ('DOCUMENTS_X401002_SHOW', 'edit', 4, 'SUMMA', 'summa', 'Сумма', 'img', 'NUMBER_CLASS', null),
    ('DOCUMENTS_X401002_SHOW', 'edit', 5, 'CORR', 'corr', 'Получатель', 'img', 'TEXT_CLASS', null),
    ('DOCUMENTS_X401002_SHOW', 'edit', 6, 'NOTE', 'note', 'Назначение платежа', 'img', 'TEXT_CLASS', null);

-- MoveDS: the mode is the call's argument ('м' - move, 'к' - copy)
insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (13001, 'DOCUMENTS_0401060', 'BUTTON_COPY', 'DOCUMENTS_0401060', 30, 'Копировать', 'SmartBudget.CopyRoLinked', null, 2),
    (13002, 'DOCUMENTS_0401060', 'BUTTON_COPY_DRAFT', 'DOCUMENTS_0401060', 31, 'В черновики', null, null, 0),
    (13003, 'DOCUMENTS_0401060', 'BUTTON_COPY_DRAFT_ALL', 'BUTTON_COPY_DRAFT', 1, 'Отмеченные без фактов', 'SmartBudget.CopyToDraft', null, 2),
    (13004, 'DOCUMENTS_0401060', 'BUTTON_COPY_DRAFT_ONE', 'BUTTON_COPY_DRAFT', 2, 'Текущий документ', 'SmartBudget.CopyRoLinkedToDraft', null, 2),
    (13005, 'DOCUMENTS_0401060', 'BUTTON_COPY_DRAFT_LINKS', 'BUTTON_COPY_DRAFT', 3, 'Текущий со связями', 'SmartBudget.CopyLinkedToDraft', null, 2),
    (13006, 'DOCUMENTS_0401060', 'BUTTON_DELETE', 'DOCUMENTS_0401060', 32, 'Удалить', 'SmartBudget.DeleteDocuments', null, 2),
    (13007, 'DOCUMENTS_0401060', 'BUTTON_INITIAL_FORM', 'DOCUMENTS_0401060', 33, 'Образ документов', 'SmartBudget.EditInitialForm', null, 1),
    (13008, 'DOCUMENTS_0401060', 'BUTTON_SAVE_OTHER', 'DOCUMENTS_0401060', 34, 'Сохранить на сервер', 'SmartBudget.SaveOtherToServer', null, 2),
    (13010, 'DOCUMENTS_7700022', 'BUTTON_BO_TO_PP', 'DOCUMENTS_7700022', 30, 'БО в черновик ПП', 'SmartBudget.CopyBoToPp', null, 2),
    (13011, 'DOCUMENTS_7700022', 'BUTTON_DS', 'DOCUMENTS_7700022', 31, 'Образ в ДС', null, null, 0),
    (13012, 'DOCUMENTS_7700022', 'BUTTON_DS_MOVE', 'BUTTON_DS', 1, 'Переместить', 'SmartBudget.MoveDS(''м'')', null, 2),
    (13013, 'DOCUMENTS_7700022', 'BUTTON_DS_COPY', 'BUTTON_DS', 2, 'Копировать', 'SmartBudget.MoveDS(''к'')', null, 2),
    (13014, 'DOCUMENTS_7700022', 'BUTTON_DELETE', 'DOCUMENTS_7700022', 32, 'Удалить', 'SmartBudget.DeleteDocuments', null, 2),
    (13020, 'DOCUMENTS_T0401002', 'DOCUMENTS_T0401002', null, 0, 'Черновики платёжных поручений', null, null, 0),
    (13021, 'DOCUMENTS_T0401002', 'BUTTON_REFRESH', 'DOCUMENTS_T0401002', 1, 'Обновить', 'SmartBudget.RefreshDocumentList', null, 1),
    (13022, 'DOCUMENTS_T0401002', 'BUTTON_COPY_DRAFT_ONE', 'DOCUMENTS_T0401002', 2, 'Копировать в черновики', 'SmartBudget.CopyRoLinkedToDraft', null, 2),
    (13026, 'DOCUMENTS_T0401002', 'BUTTON_COPY_DRAFT_LINKS', 'DOCUMENTS_T0401002', 2, 'Копировать со связями', 'SmartBudget.CopyLinkedToDraft', null, 2),
    (13023, 'DOCUMENTS_T0401002', 'BUTTON_DELETE', 'DOCUMENTS_T0401002', 3, 'Удалить', 'SmartBudget.DeleteDocuments', null, 2),
    (13024, 'DOCUMENTS_T0401002', 'BUTTON_DEL_LOCAL', 'DOCUMENTS_T0401002', 4, 'Удалить локальные', 'SmartBudget.DeleteLocalDocuments', null, 2),
    (13025, 'DOCUMENTS_T0401002', 'BUTTON_SAVE_OTHER', 'DOCUMENTS_T0401002', 5, 'Сохранить на сервер', 'SmartBudget.SaveOtherToServer', null, 2);

-- CopyBoToPp: the accounts of the payer and the recipient and the recipient's bank details are attributes of
-- budget obligations and payment orders' drafts, which show them in their forms with their rows (the BO's number and the
-- parts of the BK code); the budget obligation БО-13-2 with two rows; the accounts of correspondents in the treasury
-- (one entry of the BO's recipient and two near ones, one of its payer)
insert into s_objects (link, code, name) values
    (13500, 'ATTR_CACCOUNT1', 'Линк счета плательщика'),
    (13501, 'ATTR_ACCOUNT1', 'Счет плательщика'),
    (13502, 'ATTR_CORR1', 'Линк плательщика'),
    (13503, 'ATTR_CORR1_N', 'Плательщик'),
    (13504, 'ATTR_CACCOUNT2', 'Линк счета получателя'),
    (13505, 'ATTR_ACCOUNT2', 'Счет получателя'),
    (13506, 'ATTR_CCORR2', 'ИНН получателя'),
    (13507, 'ATTR_CORR2', 'Линк получателя'),
    (13508, 'ATTR_CORR2_N', 'Получатель'),
    (13509, 'ATTR_XCACCOUNT2', 'Казначейский счет получателя'),
    (13510, 'ATTR_BIC2', 'БИК банка получателя'),
    (13511, 'ATTR_BANK_N2', 'Банк получателя'),
    (13512, 'ATTR_KS2', 'Корр. счет банка получателя'),
    (13513, 'ATTR_CPP2', 'КПП получателя'),
    (13514, 'ATTR_CSUMKIND2', 'Вид суммы');

insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_7700022', 'bo_rows', 2);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name, attributes) values
    ('DOCUMENTS_7700022', 'edit', 6, 'ACCOUNT1', 'account1', 'Счет плательщика', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 7, 'CORR1_N', 'corr1_n', 'Плательщик', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 8, 'ACCOUNT2', 'account2', 'Счет получателя', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 9, 'CORR2_N', 'corr2_n', 'Получатель', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 10, 'CCORR2', 'ccorr2', 'ИНН получателя', 'bo', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 11, 'GRID_ROWS', '', 'Расшифровка', 'bo_rows', 'GRID_CLASS', '<Attr><Ctrl><prop name="height">100</prop><prop name="extendtoright">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_T0401002', 'edit', 6, 'LINK_BO', 'link_bo', 'Линк БО', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 7, 'ACCOUNT1', 'account1', 'Счет плательщика', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 8, 'CORR1_N', 'corr1_n', 'Плательщик', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 9, 'ACCOUNT2', 'account2', 'Счет получателя', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 10, 'CORR2_N', 'corr2_n', 'Получатель по БО', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 11, 'CCORR2', 'ccorr2', 'ИНН получателя', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 12, 'CPP2', 'cpp2', 'КПП получателя', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 13, 'XCACCOUNT2', 'xcaccount2', 'Казначейский счет', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 14, 'BIC2', 'bic2', 'БИК', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 15, 'BANK_N2', 'bank_n2', 'Банк получателя', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 16, 'KS2', 'ks2', 'Корр. счет банка', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 17, 'CSUMKIND2', 'csumkind2', 'Вид суммы', 'tpp', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 18, 'GRID_ROWS', '', 'Расшифровка', 'tpp_rows', 'GRID_CLASS', '<Attr><Ctrl><prop name="height">100</prop><prop name="extendtoright">true</prop></Ctrl></Attr>'),
    ('DOCUMENTS_7700022', 'edit', 30, 'NUM_BO', 'num_bo', 'Номер БО', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 31, 'DEP', 'dep', 'Глава', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 32, 'DIV', 'div', 'Раздел', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 33, 'TGT', 'tgt', 'Целевая статья', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 34, 'EXP', 'exp', 'Вид расходов', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 35, 'ITEM', 'item', 'КОСГУ', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 36, 'ADD_BK', 'add_bk', 'Доп. код', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_7700022', 'edit', 37, 'LCL', 'lcl', 'Местный код', 'bo_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 30, 'NUM_BO', 'num_bo', 'Номер БО', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 31, 'DEP', 'dep', 'Глава', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 32, 'DIV', 'div', 'Раздел', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 33, 'TGT', 'tgt', 'Целевая статья', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 34, 'EXP', 'exp', 'Вид расходов', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 35, 'ITEM', 'item', 'КОСГУ', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 36, 'ADD_BK', 'add_bk', 'Доп. код', 'tpp_rows', 'TEXT_CLASS', null),
    ('DOCUMENTS_T0401002', 'edit', 37, 'LCL', 'lcl', 'Местный код', 'tpp_rows', 'TEXT_CLASS', null);

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (13520, null, 3, 'БО-13-2', '2026-12-14 00:00:00.000', 4200, 'Договор поставки 13-2');

insert into rem1_app (link_up, object, value) values
    (13520, 61, '01.02.0001'),
    (13520, 21001, '21001'),
    (13520, 21002, '1'),
    (13520, 13500, '12001'),
    (13520, 13501, '03201001'),
    (13520, 13502, '13530'),
    (13520, 13503, 'Управление образования'),
    (13520, 13504, '13531'),
    (13520, 13505, '03234643000000017300'),
    (13520, 13506, '7705123456'),
    (13520, 13507, '1'),
    (13520, 13508, 'ООО "Ромашка"');

insert into rem2 (link, link_up, orders, kbk, summa, note, num_bo, dep, div, tgt, exp, item, add_bk, lcl, cdep, cdiv, ctgt, cexp, citem, cadd_bk, clcl) values
    (13521, 13520, 0, '01.02.0001', 3000, 'Поставка оборудования', 'БО-13-2', '075', '0702', '0220100590', '611', '310', '000', '13', 13541, 13542, 13543, 13544, 13545, 13546, 13547),
    (13522, 13520, 1, '01.02.0001', 1200, 'Монтаж оборудования', 'БО-13-2', '075', '0702', '0220100590', '611', '226', '000', '13', 13541, 13542, 13543, 13544, 13548, 13546, 13547);

insert into account_corr_ofk (link, CACCOUNT, CORR, caccext, cbank, bank_name, ks, ccorr, cppu, CSUMKIND) values
    (13550, 13531, 1, '03100643000000017300', '004525988', 'ГУ Банка России по ЦФО//УФК по г. Москве', '40102810545370000003', '7705123456', '770501001', '1'),
    (13551, 13531, 2, '03100643000000017301', '004525988', 'ГУ Банка России по ЦФО//УФК по г. Москве', '40102810545370000003', '7705000002', '770501002', '2'),
    (13552, 13532, 1, '03100643000000017302', '044525000', 'ГУ Банка России по ЦФО', '40102810545370000004', '7705123456', '770501001', '3'),
    (13553, 12001, 13530, '03231643000000017310', '004525988', 'ГУ Банка России по ЦФО//УФК по г. Москве', '40102810545370000003', '7701000013', '770101001', '4');

-- offline signing (SignOfflineDoc...): the list of offline documents, files of the exchange to sign, whose
-- file (REFERENCE_OUT_FILE_NAME) the try makes, their signatures (DIGITAL_SIGNATURE: orders - how many, value - the
-- certificates) and status (rem1_sign: SYS_STAT_EODDOCSTATUS); they need two signatures (SQUERY_UNION_EDS_REQ_LEVEL);
-- the user signer signs with the key "Test Signer" (NASTR_EDS_KEYID) at level 1 (NASTR_ECP_LEVELS); revocation lists
-- are not checked; 15102 (signed once) and 15103 (signed twice) are the tests' refusals
insert into s_users (uid, name, password, full_name) values
    (15100, 'signer', 'signer', 'Подписывающий файлы');

insert into s_objects (link, code, name) values
    (15100, 'DOCUMENTS_EDS_OFFLINE', 'Автономные документы'),
    (15101, 'DIGITAL_SIGNATURE', 'Электронная цифровая подпись'),
    (15102, 'REFERENCE_OUT_FILE_NAME', 'Файл выгрузки'),
    (15103, 'ATTR_DATE_EXEC', 'Дата выгрузки'),
    (15104, 'SYS_STAT_EODDOCSTATUS', 'Статус документа ЭоД');

insert into settings (object, property, users, value) values
    ('DOCUMENTS_EDS_OFFLINE', 'SQUERY_UNION_EDS_REQ_LEVEL', 0, '2'),
    ('NASTR_EDS_KEYID', 'CHAR_VALUE', 15100, 'Test Signer'),
    ('NASTR_EDS_CHK_REVOCATION_LIST', 'CASE_VALUE', 0, '0#Не проверять');

insert into doc_setting_refers (object, property, users, link) values
    ('NASTR_ECP_LEVELS', 'LEVEL1_USERS', 0, 15100);

insert into s_note (link, object, code, name) values
    (15100, 15104, 'ready_for_sending', 'Готов к отправке');

insert into navigator (link, link_up, orders, name, code, image) values
    (15100, 1, 3, 'Автономные документы', 'DOCUMENTS_EDS_OFFLINE', 'document');

insert into rem1 (link, link_up, object, number, date, summa, note) values
    (15101, null, 15100, 'АД-1', '2026-12-14 00:00:00.000', null, 'Сведения о поступлениях за ноябрь'),
    (15102, null, 15100, 'АД-2', '2026-12-14 00:00:00.000', null, 'Реестр расходов за ноябрь'),
    (15103, null, 15100, 'АД-3', '2026-12-14 00:00:00.000', null, 'Отчет об исполнении бюджета');

insert into rem1_app (link_up, object, value, orders) values
    (15101, 60, 'МУ "Центр образования"', 0),
    (15101, 15103, '15.12.2026', 0),
    (15101, 15102, '/tmp/smartbudget-offline/15101.xml', 0),
    (15101, 15101, '', 0),
    (15102, 60, 'МУ "Центр образования"', 0),
    (15102, 15103, '15.12.2026', 0),
    (15102, 15102, '/tmp/smartbudget-offline/15102.xml.p7s', 0),
    (15102, 15101, 'Test Signer', 1),
    (15103, 60, 'МУ "Библиотека"', 0),
    (15103, 15103, '15.12.2026', 0),
    (15103, 15102, '/tmp/smartbudget-offline/15103.xml.p7s.p7s', 0),
    (15103, 15101, 'Test Signer,Test Signer', 2);

insert into obj_aliases (object, calias, orders) values
    ('DOCUMENTS_EDS_OFFLINE', 'ad', 1);

insert into obj_fields (object, kind, orders, obj_code, field_data, title, calias, class_name) values
    ('DOCUMENTS_EDS_OFFLINE', 'view', 1, 'NUMBER', 'number', 'Номер', 'ad', null),
    ('DOCUMENTS_EDS_OFFLINE', 'view', 2, 'DATE', 'date', 'Дата', 'ad', null),
    ('DOCUMENTS_EDS_OFFLINE', 'view', 3, 'DOC_NAME', 'doc_name', 'Наименование', 'ad', null),
    ('DOCUMENTS_EDS_OFFLINE', 'view', 4, 'NAME_BP', 'name_bp', 'Бюджетополучатель', 'ad', null),
    ('DOCUMENTS_EDS_OFFLINE', 'view', 5, 'SIG_COUNT', 'sig_count', 'Подписей', 'ad', null),
    ('DOCUMENTS_EDS_OFFLINE', 'view', 6, 'STATUS', 'status', 'Статус', 'ad', null),
    ('DOCUMENTS_EDS_OFFLINE', 'view', 7, 'FILE_NAME', 'file_name', 'Файл', 'ad', null);

insert into doc_menu (link, code, obj_code, parent_code, orders, title, script, tool_code, access) values
    (15100, 'DOCUMENTS_EDS_OFFLINE', 'DOCUMENTS_EDS_OFFLINE', null, 0, 'Автономные документы', null, null, 0),
    (15101, 'DOCUMENTS_EDS_OFFLINE', 'BUTTON_REFRESH', 'DOCUMENTS_EDS_OFFLINE', 1, 'Обновить', 'SmartBudget.RefreshDocumentList', null, 1),
    (15102, 'DOCUMENTS_EDS_OFFLINE', 'BUTTON_VIEW', 'DOCUMENTS_EDS_OFFLINE', 2, 'Просмотр', 'SmartBudget.ViewOfflineDoc', null, 1),
    (15103, 'DOCUMENTS_EDS_OFFLINE', 'BUTTON_SIGN', 'DOCUMENTS_EDS_OFFLINE', 3, 'Подписать', 'SmartBudget.SignOfflineDoc', null, 2),
    (15104, 'DOCUMENTS_EDS_OFFLINE', 'BUTTON_CHECK_SIGN', 'DOCUMENTS_EDS_OFFLINE', 4, 'Проверить ЭЦП', 'SmartBudget.CheckOfflineDocSign', null, 1),
    (15105, 'DOCUMENTS_EDS_OFFLINE', 'BUTTON_UNSIGN', 'DOCUMENTS_EDS_OFFLINE', 5, 'Снять ЭЦП', 'SmartBudget.UnsignOfflineDoc', null, 2),
    (15106, 'DOCUMENTS_EDS_OFFLINE', 'BUTTON_LAST_PROTOCOL', 'DOCUMENTS_EDS_OFFLINE', 6, 'Последний протокол', 'SmartBudget.LastOfflineDocSign', null, 1);

-- account state (C9). The state of a personal account (DOCUMENTS_ACCSTATE: its account, date and button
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

insert into settings (object, property, users, value) values
    ('COLUMN_EXP_ORDER_DATE_MAX', 'AUTO_FILL', 0, '1'),
    ('COLUMN_EXP_ORDER_DATE_MAX', 'DAYS_QUANTITY', 0, '10'),
    ('NASTR_CHECK_POST_BO', 'CASE_VALUE', 0, '0#Нет');
