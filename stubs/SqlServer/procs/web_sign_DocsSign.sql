-- A stand-in for SQL Server with the budget database, which can't be had here.
-- web_sign_DocsSign: stores the signatures in @xmlLinks (<Links><Link Link="..." Signature="..."/>...</Links>) of the
-- documents of the object, one per document and user (a new one replaces the user's earlier one); then the protocol.
-- params: @cDocCode varchar, @xmlLinks text, @out varchar = NULL OUTPUT
drop table if exists "#web_sign";
create temp table "#web_sign" as
with recursive x(rest, item) as (
    select @xmlLinks, null
    union all
    select substr(rest, instr(rest, '<Link ') + 6),
           substr(rest, instr(rest, '<Link ') + 6, instr(substr(rest, instr(rest, '<Link ') + 6), '/>') - 1)
    from x where instr(rest, '<Link ') > 0
),
a(item, l, s) as (select item, instr(item, 'Link="') + 6, instr(item, 'Signature="') + 11 from x where item is not null)
select cast(substr(item, l, instr(substr(item, l), '"') - 1) as integer) as link,
       case when s > 11 then substr(item, s, instr(substr(item, s), '"') - 1) else '' end as signature,
       exists (select 1 from rem1 r where r.link = cast(substr(item, l, instr(substr(item, l), '"') - 1) as integer) and r.object = obj_id(@cDocCode)) as found
from a;
delete from doc_signs where users = user_id() and link_up in (select link from "#web_sign" where found and signature <> '');
insert into doc_signs (link_up, users, date, signature)
select link, user_id(), getdate(), signature from "#web_sign" where found and signature <> '';
select '<h3>Установка ЭЦП</h3>' || ifnull(group_concat('<p>Документ № ' || ifnull(r.number, w.link) || ': ' ||
       case when not w.found then 'не найден' when w.signature = '' then 'нет подписи' else 'подпись установлена' end || '</p>', ''), '') ||
       '<p>Подписано документов: ' || (select count(*) from "#web_sign" where found and signature <> '') || '</p>' as HTMLCODE,
       0 as RESULT
from "#web_sign" w left join rem1 r on r.link = w.link;
drop table "#web_sign";
