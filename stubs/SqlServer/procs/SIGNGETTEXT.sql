-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SIGNGETTEXT: the text to sign of each document of the object handed in sys_link under the request id: its link
-- and its values, one per line.
-- params: @ObjCode varchar, @RID varchar, @Mode varchar = 'SIGN'
select r.link as link,
       'Документ: ' || @ObjCode || char(10) || 'Линк: ' || r.link || char(10) || 'Номер: ' || ifnull(r.number, '') || char(10) ||
       'Дата: ' || ifnull(substr(r.date, 1, 10), '') || char(10) || 'Сумма: ' || ifnull(r.summa, '') || char(10) ||
       'Получатель: ' || ifnull(attr(r.link, 'ATTR_CORR'), '') || char(10) ||
       'Назначение: ' || ifnull(r.note, '') as text
from rem1 r
where r.link in (select link from sys_link where rid = @RID) and r.object = obj_id(@ObjCode)
order by r.link;
