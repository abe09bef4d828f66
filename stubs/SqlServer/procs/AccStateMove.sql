-- A stand-in for SQL Server with the budget database, which can't be had here.
-- AccStateMove: the movements of the accounts handed in sys_control_corr_acc under @RID by one budget classification
-- code, in the year of @cEndDate up to it (no date: all), with their documents. @cWhere is the service's condition on
-- the code's parts (IsNull([dep], 0) = ... AND ...): the stand-in has no dynamic SQL, so it compares it, as text, with
-- the condition each movement's own parts give. @nLink (the document) chooses nothing.
-- params: @RID varchar, @nLink int = NULL, @cWhere varchar, @cEndDate varchar = NULL
select substr(m.date, 9, 2) || '.' || substr(m.date, 6, 2) || '.' || substr(m.date, 1, 4) as "Дата",
       i.code as "Лицевой счет", r.number as "Документ", m.income as "Поступило", m.outgo as "Выбыло", m.note as "Содержание"
from sys_control_corr_acc a
join acc_moves m on m.account = a.account
join refer_items i on i.list = 'DICTIONARY_PERSONAL_ACCOUNT' and i.link = a.account
left join rem1 r on r.link = m.doc
where a.rid = @RID
  and (@cEndDate is null or m.date between substr(@cEndDate, 1, 4) || '-01-01' and @cEndDate)
  and @cWhere = 'IsNull([dep], 0) = ' || ifnull(m.dep, 0) || ' AND IsNull([div], 0) = ' || ifnull(m.div, 0)
      || ' AND IsNull([tgt], 0) = ' || ifnull(m.tgt, 0) || ' AND IsNull([exp], 0) = ' || ifnull(m.exp, 0)
      || ' AND IsNull([item], 0) =' || ifnull(m.item, 0) || ' AND IsNull([add_bk], 0) = ' || ifnull(m.add_bk, 0)
      || ' AND IsNull([lcl], 0) = ' || ifnull(m.lcl, 0)
order by m.date, m.link;
