-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SIMPLEEOD: electronic import (EDE) of a text file of an object. The client's script has put the file's lines into
-- #eod_file (num, line); a line "TAG=value" whose tag is the start tag of the object's format (eod_formats, field
-- null) begins a document, the other tags of the format give its fields. @isShowList = 1: the documents found (link:
-- their number in the file), their captions in @Text ('&'-separated, the table's name first); 0: the documents
-- whose numbers the client put into the table @TableLinks (here #smartedelinks) are saved as new documents of the
-- object, then the protocol (HTMLCODE, RESULT). An object without a format is an error.
-- params: @ObjCode varchar, @isShowList tinyint = 1, @Text varchar = NULL output, @TableLinks varchar = NULL
select raiserror('Для объекта ' || @ObjCode || ' не задан формат электронного обмена.') as "@ObjCode" where not exists (select 1 from eod_formats where object = @ObjCode);
create temp table if not exists "#smartedelinks" (link int);
drop table if exists "#eod_lines";
create temp table "#eod_lines" as
select num, tag, value, sum(start) over (order by num) as doc
from (select f.num, upper(trim(substr(f.line, 1, instr(f.line, '=') - 1))) as tag, trim(substr(f.line, instr(f.line, '=') + 1)) as value,
             exists (select 1 from eod_formats e where e.object = @ObjCode and e.field is null
                     and upper(e.tag) = upper(trim(substr(f.line, 1, instr(f.line, '=') - 1)))) as start
      from "#eod_file" f
      where instr(f.line, '=') > 1);
drop table if exists "#eod_docs";
create temp table "#eod_docs" as
select l.doc as link,
       max(case when e.field = 'number' then l.value end) as number,
       max(case when e.field = 'date' then substr(l.value, 7, 4) || '-' || substr(l.value, 4, 2) || '-' || substr(l.value, 1, 2) || ' 00:00:00.000' end) as date,
       max(case when e.field = 'summa' then cast(replace(l.value, ',', '.') as real) end) as summa,
       max(case when e.field = 'corr' then l.value end) as corr,
       max(case when e.field = 'note' then l.value end) as note
from "#eod_lines" l
join eod_formats e on e.object = @ObjCode and e.field is not null and upper(e.tag) = l.tag
where l.doc > 0
group by l.doc;
select 'Документы&Номер&Дата&Сумма&Получатель&Назначение платежа' as "@Text" where @isShowList = 1;
select link, number, date, summa, corr, note from "#eod_docs" where @isShowList = 1 order by link;
drop table if exists "#eod_saved";
create temp table "#eod_saved" as
select d.*, (select ifnull(max(link), 0) from rem1) + row_number() over (order by d.link) as new_link
from "#eod_docs" d
where @isShowList = 0 and d.link in (select link from "#smartedelinks");
insert into rem1 (link, object, number, date, summa, note)
select new_link, obj_id(@ObjCode), number, date, summa, note from "#eod_saved";
insert into rem1_app (link_up, object, value)
select new_link, obj_id('ATTR_CORR'), corr from "#eod_saved" where corr is not null;
select '<h3>Электронный прием: ' || (select name from s_objects where code = @ObjCode) || '</h3><p>Принято документов: ' || count(*)
       || '</p><table border="1"><tr><th>Номер</th><th>Дата</th><th>Сумма</th><th>Получатель</th></tr>'
       || ifnull(group_concat('<tr><td>' || ifnull(number, '') || '</td><td>' || substr(date, 1, 10) || '</td><td>' || ifnull(summa, '')
                              || '</td><td>' || ifnull(corr, '') || '</td></tr>', ''), '') || '</table>' as HTMLCODE,
       0 as RESULT
from "#eod_saved"
where @isShowList = 0;
