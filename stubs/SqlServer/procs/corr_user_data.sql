-- A stand-in for SQL Server with the budget database, which can't be had here.
-- corr_user_data: a table-valued function: the personal accounts of the user (ACCOUNT: the link, CACCOUNT: the number).
select link as ACCOUNT, code as CACCOUNT, name as NAME from refer_items where list = 'DICTIONARY_PERSONAL_ACCOUNT'
