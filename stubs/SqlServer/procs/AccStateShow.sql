-- A stand-in for SQL Server with the budget database, which can't be had here.
-- AccStateShow: the state of personal accounts on a date. Without @RID: the columns of the state's grid (field_data,
-- title, tooltip, order_number). With @RID: for each account handed in sys_control_corr_acc under @RID and each budget
-- classification code of its movements (acc_moves; the budget account and correspondent narrow nothing here): the
-- opening balance at the start of the year of @cEndDate, the incoming and outgoing sums of the year up to @cEndDate
-- and the closing balance. A date before an account's first movement is refused. @nLink (the document) chooses nothing.
-- params: @nLink int, @cEndDate varchar = NULL, @RID varchar = NULL
-- when @RID is null
select 'checked' as field_data, '' as title, 'Отметка строки для вывода в Excel' as tooltip, 0 as order_number
union all select 'caccount', 'Лицевой счет', 'Номер лицевого счета', 1
union all select 'dep', 'Ведомство', 'Код ведомства', 2
union all select 'div', 'Раздел', 'Раздел, подраздел', 3
union all select 'tgt', 'Целевая статья', 'Целевая статья расходов', 4
union all select 'exp', 'Вид расходов', 'Вид расходов', 5
union all select 'item', 'КОСГУ', 'Код операции сектора государственного управления', 6
union all select 'saldo_in', 'Входящий остаток', 'Остаток на начало года', 7
union all select 'income', 'Поступило', 'Поступило с начала года', 8
union all select 'outgo', 'Выбыло', 'Выбыло с начала года', 9
union all select 'saldo_out', 'Исходящий остаток', 'Остаток на дату', 10;
-- when @RID is not null
select raiserror('Состояние счета ' || i.code || ' на ' || substr(@cEndDate, 9, 2) || '.' || substr(@cEndDate, 6, 2) || '.'
       || substr(@cEndDate, 1, 4) || ' не вычисляется: его первое движение - '
       || substr(min(m.date), 9, 2) || '.' || substr(min(m.date), 6, 2) || '.' || substr(min(m.date), 1, 4) || '.') as "@error"
from sys_control_corr_acc a
join acc_moves m on m.account = a.account
join refer_items i on i.list = 'DICTIONARY_PERSONAL_ACCOUNT' and i.link = a.account
where a.rid = @RID
group by i.code
having ifnull(@cEndDate, '') < min(m.date);
select a.account, i.code as caccount, m.dep, m.div, m.tgt, m.exp, m.item, m.add_bk, m.lcl,
       sum(case when m.date < substr(@cEndDate, 1, 4) || '-01-01' then m.income - m.outgo else 0 end) as saldo_in,
       sum(case when m.date < substr(@cEndDate, 1, 4) || '-01-01' then 0 else m.income end) as income,
       sum(case when m.date < substr(@cEndDate, 1, 4) || '-01-01' then 0 else m.outgo end) as outgo,
       sum(m.income - m.outgo) as saldo_out
from sys_control_corr_acc a
join acc_moves m on m.account = a.account and m.date <= @cEndDate
join refer_items i on i.list = 'DICTIONARY_PERSONAL_ACCOUNT' and i.link = a.account
where a.rid = @RID
group by a.account, i.code, m.dep, m.div, m.tgt, m.exp, m.item, m.add_bk, m.lcl
order by i.code, m.dep, m.div, m.tgt, m.exp, m.item;
