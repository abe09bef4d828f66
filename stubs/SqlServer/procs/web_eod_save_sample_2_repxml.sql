-- A stand-in for SQL Server with the budget database, which can't be had here.
-- web_eod_save_sample_2_repxml: the register of the documents of #tmpLinks (link) as one XML document (read by
-- ExecuteXmlReader): an element a document, its attributes the register's columns.
-- params: @cTableLink varchar = '#tmpLinks'
select '<registry>' || ifnull(group_concat(line, ''), '') || '</registry>' as XML_F52E2B61
from (select '<row Номер="' || replace(replace(replace(replace(ifnull(r.number, ''), '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '"', '&quot;')
             || '" Дата="' || substr(r.date, 9, 2) || '.' || substr(r.date, 6, 2) || '.' || substr(r.date, 1, 4)
             || '" Сумма="' || printf('%.2f', r.summa)
             || '" Получатель="' || replace(replace(replace(replace(ifnull(c.value, ''), '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '"', '&quot;')
             || '" Назначение="' || replace(replace(replace(replace(ifnull(r.note, ''), '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '"', '&quot;')
             || '"/>' as line
      from rem1 r
      left join rem1_app c on c.link_up = r.link and c.object = obj_id('ATTR_CORR')
      where r.link in (select link from "#tmpLinks")
      order by r.link);
