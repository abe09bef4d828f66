-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EXECUTE_SERVICE_DOC_MODES: a service mode of a document type on its documents listed in #TMP_EXEC_LINKS (made by
-- the caller's SQL): SET_NOTE gives them the note @cValue, SET_SUMMA the sum @nValue; then those documents.
-- An unknown mode is an error.
-- params: @cDocCode varchar, @cModeCode varchar, @nValue float = NULL, @cValue varchar = NULL
select raiserror('Сервисный режим ' || @cModeCode || ' не найден.') as "@cModeCode" where upper(@cModeCode) not in ('SET_NOTE', 'SET_SUMMA');
update rem1 set note = case when upper(@cModeCode) = 'SET_NOTE' then @cValue else note end,
                summa = case when upper(@cModeCode) = 'SET_SUMMA' then @nValue else summa end
where object = obj_id(@cDocCode) and link in (select link from "#TMP_EXEC_LINKS");
select r.link, r.number, r.summa, r.note from rem1 r
where r.object = obj_id(@cDocCode) and r.link in (select link from "#TMP_EXEC_LINKS")
order by r.link;
