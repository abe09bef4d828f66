-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SAVE: saves a new document from the values its save put in sys_table under @RID (table alias, row, field, value):
-- the first table (alias orders 1) gives its rem1 row, its fields with an attribute object ATTR_<FIELD> their rem1_app
-- values, the second table its rows (rem2); @Link gets the new link; then the protocol.
-- params: @ObjCode varchar, @RID varchar, @Link int OUTPUT, @isSlimClient int = 0
insert into rem1 (object, number, date, summa, note)
select obj_id(@ObjCode), max(case when field = 'number' then value end), max(case when field = 'date' then value end),
       cast(max(case when field = 'summa' then value end) as real), max(case when field = 'note' then value end)
from sys_table
where rid = @RID and row_num = 0 and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1);
select last_insert_rowid() as "@Link";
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
select '<p>Документ № ' || ifnull(number, '') || ' сохранен.</p>' as HTMLCODE, 0 as RESULT from rem1 where link = @Link;
-- an attached (primary) document: the document it is attached to, its file's path in the storage and name
-- when @ObjCode like 'DOCUMENTS_PRIMARY%'
update rem1 set link_up = (select cast(value as integer) from sys_table where rid = @RID and row_num = 0 and field = 'link_up'
    and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1))
where link = @Link;
insert into rem1_app (link_up, object, value)
select @Link, obj_id(case when field = 'path' then 'URL_PRIMARY_IMAGE' else 'ATTR_FILE_NAME' end), value from sys_table
where rid = @RID and row_num = 0 and field in ('path', 'filename') and value is not null
  and calias = (select calias from obj_aliases where object = @ObjCode and orders = 1);
