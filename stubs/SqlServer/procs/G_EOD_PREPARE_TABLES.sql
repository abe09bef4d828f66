-- A stand-in for SQL Server with the budget database, which can't be had here.
-- G_EOD_PREPARE_TABLES: the exchange tables; mode 6 gives the organisation's details (settings of NASTR_ORG).
-- params: @nMode int, @nFlag int
select get_val('NASTR_ORG', 'NAME', 0) as name, get_val('NASTR_ORG', 'INN', 0) as inn,
       get_val('NASTR_ORG', 'CODE_ORFK', 0) as code_orfk, get_val('NASTR_ORG', 'CODE', 0) as code
where @nMode = 6;
