-- A stand-in for SQL Server with the budget database, which can't be had here.
-- P_UNDO_ANALITIC: removes from each document of #TABLE_FOR_AUTOMAT (LINK) the signs of its last automatic run.
delete from doc_analitic
where run > 0
  and link_up in (select LINK from "#TABLE_FOR_AUTOMAT")
  and run = (select max(d.run) from doc_analitic d where d.link_up = doc_analitic.link_up);
