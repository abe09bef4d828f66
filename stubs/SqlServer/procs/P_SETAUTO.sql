-- A stand-in for SQL Server with the budget database, which can't be had here.
-- P_SETAUTO: runs an automaton on the documents of #TABLE_FOR_AUTOMAT (LINK). AUTOMAT_ANALITIC sets on each document
-- the analytic signs of its type whose mask its note matches and that it lacks, as the next automatic run.
-- params: @cAutoCode varchar
insert into doc_analitic (link_up, sign, run)
select r.link, s.link, (select ifnull(max(run), 0) + 1 from doc_analitic)
from rem1 r
join analitic_signs s on s.object = obj_code(r.object) and r.note like s.mask
where upper(@cAutoCode) = 'AUTOMAT_ANALITIC'
  and r.link in (select LINK from "#TABLE_FOR_AUTOMAT")
  and not exists (select 1 from doc_analitic d where d.link_up = r.link and d.sign = s.link);
