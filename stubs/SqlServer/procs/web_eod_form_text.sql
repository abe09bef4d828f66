-- A stand-in for SQL Server with the budget database, which can't be had here.
-- web_eod_form_text: the text of the EOD exchange file of the documents listed in @cTable (here #eodlinks), in the
-- object's format (eod_formats, as SIMPLEEOD reads it): the start line, then a "TAG=value" line per field; one
-- file, its name in @filename. An object without a format: return 1 with the error text.
-- params: @cDocCode varchar, @cTable varchar = '#eodlinks', @filename varchar = NULL output
select 'Для объекта ' || @cDocCode || ' не задан формат электронного обмена.' as message where not exists (select 1 from eod_formats where object = @cDocCode);
select 1 as "@return" where not exists (select 1 from eod_formats where object = @cDocCode);
select group_concat(line, char(13) || char(10)) || char(13) || char(10) as text
from (select e.tag || '=' || ifnull(case e.field
            when 'number' then r.number
            when 'date' then substr(r.date, 9, 2) || '.' || substr(r.date, 6, 2) || '.' || substr(r.date, 1, 4)
            when 'summa' then printf('%.2f', r.summa)
            when 'corr' then attr(r.link, 'ATTR_CORR')
            when 'note' then r.note
            else (select name from s_objects where code = @cDocCode) end, '') as line
      from "#eodlinks" l
      join rem1 r on r.link = l.link and r.object = obj_id(@cDocCode)
      join eod_formats e on e.object = @cDocCode
      order by r.link, e.orders);
select 'EOD' || strftime('%d%m', 'now', 'localtime') || '.txt' as "@filename";
