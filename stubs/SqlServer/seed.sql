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
