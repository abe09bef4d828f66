-- A stand-in for SQL Server with the budget database, which can't be had here.
-- admin_users_groups: with @cMode = 'get_users_list', the users with their administrator rights (ADM_SYS > 0: system
-- administrator, ADM_ARM = 4: complex administrator).
-- params: @cMode varchar
select u.name as NAME, u.uid as UID, ifnull(r.adm_sys, 0) as ADM_SYS, ifnull(r.adm_arm, 0) as ADM_ARM
from s_users u left join user_rights r on r.uid = u.uid
where @cMode = 'get_users_list'
order by u.uid;
