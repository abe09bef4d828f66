-- A stand-in for SQL Server with the budget database, which can't be had here.
-- CHECK: the control of a document before its save, over the values its save put in sys_table under @RID: the sum
-- (field summa) of its first table must be above zero. The protocol; RESULT 3: refused, 0: passed.
-- params: @RID varchar = NULL, @ObjCode varchar, @Link int = 0
select case when ok then '<p>Контроль пройден.</p>'
            else '<p>Документ не прошел контроль: сумма документа должна быть больше нуля.</p>' end as HTMLCODE,
       case when ok then 0 else 3 end as RESULT
from (select not exists (select 1 from sys_table
    where rid = @RID and row_num = 0 and field = 'summa' and ifnull(cast(value as real), 0) <= 0
      and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1)) as ok);
