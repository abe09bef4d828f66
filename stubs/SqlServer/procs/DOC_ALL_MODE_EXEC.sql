-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOC_ALL_MODE_EXEC: the values of the document @nLink of @cObjCode filled by the mode @cMode from the values handed
-- in sys_values under @RID (code: the value's name, int: its number). FILL_FROM_BO: a payment order from the budget
-- obligation LINK_BO (its sum, basis and budget classification), the document's own number and date kept.
-- An unknown mode is an error.
-- params: @nLink int, @cObjCode varchar, @cMode varchar, @RID varchar
select raiserror('Режим заполнения ' || @cMode || ' не найден.') as "@cMode" where upper(@cMode) <> 'FILL_FROM_BO';
select @nLink as link, d.number, d.date, b.summa, b.note,
       attr(b.link, 'ATTR_KBK') as kbk
from rem1 b left join rem1 d on d.link = @nLink and d.object = obj_id(@cObjCode)
where b.object = obj_id('DOCUMENTS_7700022') and b.link = (select v.int from sys_values v where v.rid = @RID and v.code = 'LINK_BO');
