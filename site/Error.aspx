<%@ Page Language="C#" %>
<!DOCTYPE html>
<html><head><title>Error</title></head><body>程序出错，请稍后再试。</body></html>
