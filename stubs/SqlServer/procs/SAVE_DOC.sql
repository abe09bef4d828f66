-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SAVE_DOC: saves an edited document from the values its save put in sys_table under the request id it left in
-- #SAVE_RID; the document is the link field of its first table. Its rem1 row, attributes and rows as SAVE writes them;
-- the values are dropped; then its link with the protocol.
-- params: @cObjCode varchar
select @cObjCode as "@ObjCode", (select RID from "#SAVE_RID") as "@RID";
select cast(value as integer) as "@Link" from sys_table
where rid = @RID and row_num = 0 and field = 'link' and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1);
update rem1 set (number, date, summa, note) = (
    select max(case when field = 'number' then value end), max(case when field = 'date' then value end),
           cast(max(case when field = 'summa' then value end) as real), max(case when field = 'note' then value end)
    from sys_table
    where rid = @RID and row_num = 0 and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1))
where link = @Link and object = obj_id(@ObjCode);
delete from rem1_app where link_up = @Link and object in (select obj_id('ATTR_' || upper(field)) from sys_table
    where rid = @RID and row_num = 0 and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1));
insert into rem1_app (link_up, object, value)
select @Link, obj_id('ATTR_' || upper(field)), value from sys_table
where rid = @RID and row_num = 0 and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1)
  and obj_id('ATTR_' || upper(field)) is not null and value is not null;
delete from rem2 where link_up = @Link and exists (select 1 from obj_aliases where object = @ObjCode and orders = 2);
insert into rem2 (link_up, orders, kbk, summa, note, account2, corr2)
select @Link, row_num, max(case when field = 'kbk' then value end), cast(max(case when field = 'summa' then value end) as real),
       max(case when field = 'note' then value end), max(case when field = 'account2' then value end), max(case when field = 'corr2' then value end)
from sys_table
where rid = @RID and calias = (select calias from obj_aliases where object = @ObjCode and orders = 2)
group by row_num;
-- the rows' operations
update rem2 set (oper, oper_sname, cdebit, ccredit, oper_sn) = (
    select max(case when field = 'oper' then value end), max(case when field = 'oper_sname' then value end),
           max(case when field = 'cdebit' then value end), max(case when field = 'ccredit' then value end),
           cast(max(case when field = 'oper_sn' then value end) as integer)
    from sys_table
    where rid = @RID and row_num = rem2.orders and calias = (select calias from obj_aliases where object = @ObjCode and orders = 2))
where link_up = @Link;
delete from sys_table where rid = @RID;
select link, '<p>Документ № ' || ifnull(number, '') || ' сохранен.</p>' as HTMLCODE, 0 as RESULT from rem1 where link = @Link;
