-- A stand-in for SQL Server with the budget database, which can't be had here.
-- get_bk_fields: the budget classification's schema: the fields of a document's BK rows on the tabs (1-3) of the BK
-- window, with the tab's name and the field's title.
select tab, tab_name, field, title from bk_fields order by tab, orders;
