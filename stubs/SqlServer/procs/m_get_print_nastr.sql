-- A stand-in for SQL Server with the budget database, which can't be had here.
-- m_get_print_nastr: the printing settings (settings of NASTR_PRINT) as name-value rows.
select property as Nastr, value as Value from settings where object = 'NASTR_PRINT' and users = 0 order by property;
