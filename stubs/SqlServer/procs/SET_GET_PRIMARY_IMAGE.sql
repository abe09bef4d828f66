-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SET_GET_PRIMARY_IMAGE: the primary image of the document @nLink into its DS (MoveDS): @cMode 'м' moves it, 'к'
-- copies it; the stand-in keeps where the image went as the document's attribute ATTR_DS (the lists' column ds).
-- The document with its DS; an unknown mode or document is an error.
-- params: @cMode varchar, @nLink int
select raiserror('Неизвестный режим ' || @cMode || '.') as "@cMode" where @cMode not in ('м', 'к');
select raiserror('Документ ' || @nLink || ' не найден.') as "@nLink" where not exists (select 1 from rem1 where link = @nLink);
delete from rem1_app where link_up = @nLink and object = obj_id('ATTR_DS');
insert into rem1_app (link_up, object, value)
values (@nLink, obj_id('ATTR_DS'), case when @cMode = 'м' then 'Образ перемещен' else 'Образ скопирован' end);
select r.link, r.number, a.value as ds from rem1 r join rem1_app a on a.link_up = r.link and a.object = obj_id('ATTR_DS')
where r.link = @nLink;
