-- A stand-in for SQL Server with the budget database, which can't be had here.
-- Navigator: the navigator tree, parents before children. @nCut = 1 leaves out folders with nothing in them.
-- params: @nCut int = 0
select link, link_up, orders, name, code, image
from navigator n
where @nCut = 0 or n.code is not null or exists (select 1 from navigator c where c.link_up = n.link)
order by ifnull(link_up, 0), orders, link;
