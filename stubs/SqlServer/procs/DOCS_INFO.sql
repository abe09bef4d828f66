-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOCS_INFO: additional information. Mode DOCUMENT: the document @cParam1 (link) with its marks: its state, break
-- reason and analytic signs. Other modes give nothing here.
-- params: @cModeCode varchar = NULL, @cParam1 varchar = NULL
select '' as XMLHeader, 'cRepHeader' as code, '<h3>Документ № ' || r.number || '</h3>' as value
from rem1 r where upper(@cModeCode) = 'DOCUMENT' and r.link = @cParam1;
select 'name' as XMLColumn, 'Реквизит' as caption, null as code where upper(@cModeCode) = 'DOCUMENT'
union all select 'value', 'Значение', null where upper(@cModeCode) = 'DOCUMENT';
select 'Сумма' as name, printf('%.2f', r.summa) as value from rem1 r where upper(@cModeCode) = 'DOCUMENT' and r.link = @cParam1
union all select 'Состояние', ifnull((select value from rem1_app where link_up = r.link and object = obj_id('ATTR_STATE')), 'Не авторизован')
from rem1 r where upper(@cModeCode) = 'DOCUMENT' and r.link = @cParam1
union all select 'Причина браковки', value from rem1_app
where upper(@cModeCode) = 'DOCUMENT' and link_up = @cParam1 and object = obj_id('ATTR_BREAK_REASON')
union all select 'Аналитические признаки', names from (select group_concat(s.name, ', ') as names from doc_analitic d
join analitic_signs s on s.link = d.sign where upper(@cModeCode) = 'DOCUMENT' and d.link_up = @cParam1) where names is not null;
