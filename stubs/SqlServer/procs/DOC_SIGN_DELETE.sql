-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOC_SIGN_DELETE: deletes the signatures of the documents of the object handed in sys_link under the request id;
-- the protocol first.
-- params: @RID varchar, @ObjCode varchar
select '<h3>Удаление ЭЦП</h3><p>Удалено подписей: ' ||
       (select count(*) from doc_signs where link_up in (select l.link from sys_link l join rem1 r on r.link = l.link where l.rid = @RID and r.object = obj_id(@ObjCode))) ||
       '</p>' as HTMLCODE, 0 as RESULT;
delete from doc_signs where link_up in (select l.link from sys_link l join rem1 r on r.link = l.link where l.rid = @RID and r.object = obj_id(@ObjCode));
