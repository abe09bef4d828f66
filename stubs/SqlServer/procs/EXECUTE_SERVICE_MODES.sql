-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EXECUTE_SERVICE_MODES: a service mode over the documents of a temporary table, with its protocol. VIEW_FAILED: the
-- break reasons of the documents of #iia_temp_link_table (link); AUTHORIZE: the documents of #TMP_EXEC_LINKS (link) of
-- the type that are not rejected get the state "Авторизован"; DEAUTHORIZE: their state is removed. The stand-in can't
-- take a table by its name: it reads the one @cTable names and makes the ones missing in the session empty.
-- params: @cDocCode varchar, @cModeCode varchar, @cTable varchar
create temp table if not exists "#iia_temp_link_table" (link int);
create temp table if not exists "#TMP_EXEC_LINKS" (link int);
select raiserror('Сервисный режим ' || @cModeCode || ' не найден.') as "@cModeCode"
where upper(@cModeCode) not in ('VIEW_FAILED', 'AUTHORIZE', 'DEAUTHORIZE');
drop table if exists temp.service_links;
create temp table service_links (link int);
insert into service_links
select link from "#iia_temp_link_table" where @cTable = '#iia_temp_link_table'
union select link from "#TMP_EXEC_LINKS" where @cTable = '#TMP_EXEC_LINKS';
delete from rem1_app
where object = obj_id('ATTR_STATE') and upper(@cModeCode) in ('AUTHORIZE', 'DEAUTHORIZE') and link_up in (select link from service_links);
insert into rem1_app (link_up, object, value)
select r.link, obj_id('ATTR_STATE'), 'Авторизован' from rem1 r
where upper(@cModeCode) = 'AUTHORIZE' and r.link in (select link from service_links) and r.object = obj_id(@cDocCode)
  and not exists (select 1 from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BREAK_REASON'));
select '' as XMLHeader, 'cRepHeader' as code,
       '<h3>' || case upper(@cModeCode) when 'VIEW_FAILED' then 'Причины браковки' when 'AUTHORIZE' then 'Авторизация документов'
                 else 'Снятие авторизации' end || '</h3>' as value;
select 'number' as XMLColumn, 'Номер' as caption, null as code
union all select 'date', 'Дата', null
union all select 'result', case when upper(@cModeCode) = 'VIEW_FAILED' then 'Причина браковки' else 'Состояние' end, null;
select r.number, substr(r.date, 9, 2) || '.' || substr(r.date, 6, 2) || '.' || substr(r.date, 1, 4) as date,
       case when upper(@cModeCode) = 'VIEW_FAILED' then ifnull(b.value, 'Не забракован')
            else ifnull(s.value, case when b.value is null then 'Не авторизован' else 'Не авторизован: забракован' end) end as result
from rem1 r
left join rem1_app b on b.link_up = r.link and b.object = obj_id('ATTR_BREAK_REASON')
left join rem1_app s on s.link_up = r.link and s.object = obj_id('ATTR_STATE')
where r.link in (select link from service_links)
order by r.link;
