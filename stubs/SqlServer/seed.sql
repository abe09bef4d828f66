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
