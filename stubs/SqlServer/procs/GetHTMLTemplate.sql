-- A stand-in for SQL Server with the budget database, which can't be had here.
-- GetHTMLTemplate: the page header and footer that wrap an HTML protocol.
-- params: @cRepHeader varchar = '', @cRepFooter varchar = ''
select '<html><head><meta charset="utf-8"></head><body>' || ifnull(@cRepHeader, '') as HTMLHeader,
       ifnull(@cRepFooter, '') || '</body></html>' as HTMLFooter;
