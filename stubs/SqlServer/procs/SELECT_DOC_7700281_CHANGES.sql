-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SELECT_DOC_7700281_CHANGES: the data of a budget obligation for a payment order on @cDate: the obligation of @cWhere
-- ('r2.link = <link> ...'), its budget code, sum, the sum paid up to the date (acc_moves.bo), the rest and its recipient
-- (the attributes REFERENCE_INN_POST, REFERENCE_ACCOUNT_POST, REFERENCE_NAME_POST). The stand-in has no dynamic SQL:
-- it reads the link from @cWhere and always gives the recipient's columns that @cFields and @cFrom ask for; the other
-- parameters (edit mode, contract, budget code parts, payer and recipient) narrow nothing here.
-- params: @nEditMode int, @nContractLink int = 0, @cDate varchar, @cNum_BO varchar = '', @cFields varchar = '', @cFrom varchar = '', @cWhere varchar, @dep int = NULL, @div int = NULL, @tgt int = NULL, @exp int = NULL, @item int = NULL, @add_bk int = NULL, @lcl int = NULL, @Corr1 int = NULL, @Account1 int = NULL, @Corr2 int = NULL, @Account2 int = NULL
select r.link, r.number, r.date,
       attr(r.link, 'ATTR_KBK') as kbk,
       r.summa, r.summa - ifnull((select sum(m.outgo) from acc_moves m where m.bo = r.link and m.date <= @cDate), 0) as rest,
       attr(r.link, 'REFERENCE_INN_POST') as POST_INN,
       attr(r.link, 'REFERENCE_ACCOUNT_POST') as POST_ACC,
       attr(r.link, 'REFERENCE_NAME_POST') as POST_NAME
from rem1 r
where r.object = obj_id('DOCUMENTS_7700022') and r.link = cast(trim(substr(@cWhere, instr(@cWhere, '=') + 1)) as integer);
