-- A stand-in for SQL Server with the budget database, which can't be had here.
-- obj: the properties of an object: LINK, CODE, NAME, TYPE; CLOSE_CODE: the column of a document's link in its list;
-- ACCESS: the user's rights on the object (1 - view, 2 - edit); REMOVE_METHOD: the SQL that deletes its documents
-- listed in #t_doc_links (DDs). No row: the object is unknown.
-- params: @cCode varchar
select link as LINK, code as CODE, name as NAME, 'DOCUMENT' as TYPE, 'link' as CLOSE_CODE, 3 as ACCESS,
       'exec dbo.DOC_DELETE @cTable = ''#t_doc_links''' as REMOVE_METHOD
from s_objects
where code = @cCode;
