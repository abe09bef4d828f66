-- A stand-in for SQL Server with the budget database, which can't be had here.
-- AccStateBOEx: the execution of budget obligations on a date. Without @RID: the columns of its grid (as AccStateShow's).
-- With @RID: each budget obligation (DOCUMENTS_7700022) dated up to @cEndDate with its budget code, its sum, the sum
-- its payments (acc_moves.bo) paid up to the date and the rest. The setting @nLink and the accounts of @RID narrow
-- nothing here.
-- params: @RID varchar = NULL, @nLink int = NULL, @cEndDate varchar = NULL
-- when @RID is null
select 'checked' as field_data, '' as title, 'Отметка строки для вывода в Excel' as tooltip, 0 as order_number
union all select 'number', 'Номер БО', 'Номер бюджетного обязательства', 1
union all select 'date', 'Дата', 'Дата бюджетного обязательства', 2
union all select 'kbk', 'КБК', 'Код бюджетной классификации', 3
union all select 'summa', 'Сумма обязательства', 'Сумма бюджетного обязательства', 4
union all select 'paid', 'Исполнено', 'Оплачено по обязательству на дату', 5
union all select 'rest', 'Остаток', 'Неисполненный остаток обязательства', 6;
-- when @RID is not null
select r.link, r.number, r.date,
       attr(r.link, 'ATTR_KBK') as kbk,
       r.summa, ifnull(sum(m.outgo), 0) as paid, r.summa - ifnull(sum(m.outgo), 0) as rest
from rem1 r
left join acc_moves m on m.bo = r.link and m.date <= @cEndDate
where r.object = obj_id('DOCUMENTS_7700022') and r.date <= @cEndDate
group by r.link, r.number, r.date, r.summa
order by r.date, r.link;
