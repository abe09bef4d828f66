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
